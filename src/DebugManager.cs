/*
 * Controls the debug panel: when GlobalSetting.isDebug is off, Start destroys the canvas's
 * DebugButton and DebugPanel and this object. Otherwise the button toggles the panel, which starts
 * hidden. The public methods forward to game singletons to add invincibility, force a stage clear,
 * kill the player or add score.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
    public Transform canvas;
    public RectTransform debugPanel;

    private bool panelVisible;
    private Vector2 panelPos;

    void Start()
    {
        var button = canvas.Find("DebugButton").transform;
        // The debugPanel field is overwritten here with the child named DebugPanel, so an
        // Inspector assignment is replaced.
        debugPanel = canvas.Find("DebugPanel").transform as RectTransform;

        if (!GlobalSetting.isDebug) {
            Destroy(button.gameObject);
            Destroy(debugPanel.gameObject);
            Destroy(gameObject);
            return;
        }

        button.GetComponent<Button>().onClick.AddListener(() => ToggleDebugPanel());
        panelPos = debugPanel.anchoredPosition;
        debugPanel.gameObject.SetActive(false);
        panelVisible = false;
    }

    public void ToggleDebugPanel()
    {
        if (panelVisible) {
            debugPanel.gameObject.SetActive(false);
        }
        else {
            debugPanel.gameObject.SetActive(true);
        }
        panelVisible = !panelVisible;
    }

    /// <summary>
    /// 無敵時間を追加
    /// </summary>
    public void AddInvincible(float sec)
    {
        GameManager.instance.player.StartInvincibleTime(sec);
    }

    /// <summary>
    /// 強制ステージクリア
    /// </summary>
    public void ForceClear()
    {
        Debug.Log("### ステージクリアデバッグ");
        GameManager.instance.OnStageClear();
    }

    /// <summary>
    /// プレイヤーに自殺させる
    /// </summary>
    public void Suicide()
    {
        // Damage is called with null to make the player die.
        GameManager.instance.player.Damage(null);
    }

    /// <summary>
    /// 指定分スコア加算
    /// </summary>
    public void AddScore(int add)
    {
        Scorer.instance.AddScore(add);
    }
}
