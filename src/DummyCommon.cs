/*
 * Removes this object's Singleton and sets DebugContext, taking stageId from the scene name
 * (Stage3 gives 3). It then hides and renames the scene's Stage object, additively loads
 * RoundStart and destroys itself.
 */
using UnityEngine;
using System;

public class DummyCommon : MonoBehaviour
{
    void Awake()
    {
        var singleton = GetComponent<Singleton>();
        singleton.Remove();

        DebugContext.dontSuspendPause = true;
        DebugContext.stageId = int.Parse(Application.loadedLevelName.Replace("Stage", string.Empty));
        var originStage = GameObject.FindWithTag("Stage");
        if (originStage) {
            originStage.name = originStage.name + "_Original";
            originStage.SetActive(false);
        }
        Application.LoadLevelAdditive("RoundStart");

        Destroy(gameObject);
    }
}
