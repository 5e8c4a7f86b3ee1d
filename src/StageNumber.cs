/*
 * Debug-only label that destroys itself outside debug builds. Otherwise it shows the current stage
 * ID, checked every frame but rewritten only when the ID changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class StageNumber : MonoBehaviour
{
    void Start()
    {
        if (!GlobalSetting.isDebug)
        {
            Destroy(gameObject);
            return;
        }

        Text text = GetComponent<Text>();
        this.UpdateAsObservable()
            .Where(_ => GameManager.instance.currentStage != null)
            .Select(_ => GameManager.instance.currentStage.stageID)
            .DistinctUntilChanged()
            .Subscribe(x => text.text = "Stage:" + x);
    }
}
