/*
 * Shows a round message as a popup that pauses the game by setting timeScale to 0. Close restores
 * timeScale and clears GameManager's pause flag and the back-key handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class RoundText : MonoBehaviour
{
    private bool shown;

    void Awake()
    {
        // Awake runs on first activation. If Show did that activation, shown is already true, so
        // the popup stays visible.
        if (!shown)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(string str)
    {
        shown = true;
        transform.Find("Text").GetComponent<Text>().text = str;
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
