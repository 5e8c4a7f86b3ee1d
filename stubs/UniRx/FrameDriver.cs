// UniRx's main-thread time: a hidden DontDestroyOnLoad behaviour advances one virtual-time scheduler by
// Time.deltaTime each frame (so Time.timeScale 0 freezes every timer) and ticks once per Update frame.
// When the engine is reset (every object destroyed), the next use makes a new driver with a new scheduler.
using System;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    sealed class FrameDriver : MonoBehaviour
    {
        static FrameDriver current;

        readonly HistoricalScheduler scheduler = new HistoricalScheduler(DateTimeOffset.UnixEpoch);
        readonly System.Reactive.Subjects.Subject<Unit> frames = new System.Reactive.Subjects.Subject<Unit>();
        DateTimeOffset now = DateTimeOffset.UnixEpoch;

        static FrameDriver Current
        {
            get
            {
                if (current == null)
                {
                    var go = new GameObject("UniRxFrameDriver");
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<FrameDriver>();
                }
                return current;
            }
        }

        internal static IScheduler Scheduler { get { return Current.scheduler; } }

        internal static IObservable<Unit> EveryUpdate { get { return Current.frames; } }

        void Update()
        {
            now += TimeSpan.FromSeconds(Time.deltaTime);
            // Stop: a subscriber that throws (the engine logs it) must not leave the scheduler marked as running.
            try { scheduler.AdvanceTo(now); }
            finally { scheduler.Stop(); }
            frames.OnNext(default(Unit));
        }
    }
}
