/*
 * Runs an action after a delay through a coroutine owned by the given MonoBehaviour, so destroying
 * or deactivating it cancels the call.
 */
using UnityEngine;
using System.Collections;

public static class MonoBehaviourExtension
{
    /// <summary>
    /// 遅延処理
    /// </summary>
    /// <param name="mb">自身</param>
    /// <param name="waitSec">遅延時間</param>
    /// <param name="action">遅延後に実行する関数</param>
    public static void DelayCall(this MonoBehaviour mb, float waitSec, System.Action action)
    {
        mb.StartCoroutine(DelayCallImpl(waitSec, action));
    }
    static IEnumerator DelayCallImpl(float waitSec, System.Action action)
    {
        // Counts scaled time, so a Time.timeScale of 0.5 doubles the real wait.
        yield return new WaitForSeconds(waitSec);
        action();
    }
}
