/*
 * Shows the special-mode tutorial as a pausing popup: Show activates it, sets timeScale to 0 and
 * routes the back key to Close. Close undoes all three and clears GameManager's pause flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class SpecialTutorial : MonoBehaviour
{
    private Transform image1;
    private Transform image2;
    private Transform next;
    private Transform start;

    private bool shown;

    void Awake()
    {
        // Keeps the panel visible when Show is what first activated it, since Awake runs on that
        // activation.
        if (!shown)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        Debug.Log("スペシャルチュートリアル");
        shown = true;
        gameObject.SetActive(true);
        Time.timeScale = 0;
        BackKey.instance.onBack = Close;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        Time.timeScale = 1;
        GameManager.instance.isPaused = false;
        BackKey.instance.onBack = null;
    }
}
