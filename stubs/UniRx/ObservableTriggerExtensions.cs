// UniRx.Triggers: a GameObject's messages as streams, from one hidden trigger component on it (added once).
// Every stream completes when the GameObject is destroyed.
using System;
using UnityEngine;
using UnitSubject = System.Reactive.Subjects.Subject<UniRx.Unit>;
using ColliderSubject = System.Reactive.Subjects.Subject<UnityEngine.Collider2D>;
using CollisionSubject = System.Reactive.Subjects.Subject<UnityEngine.Collision2D>;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>
        /// Every stream comes through here, so a null or destroyed GameObject throws; UniRx's
        /// trigger extensions return an empty stream for a null or destroyed component or
        /// GameObject instead.
        /// </summary>
        static ObservableTrigger Trigger(GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<ObservableTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableTrigger>();
            return trigger;
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            return Trigger(component.gameObject).update;
        }

        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            return Trigger(gameObject).update;
        }

        public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject)
        {
            return Trigger(gameObject).enable;
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            return Trigger(component.gameObject).disable;
        }

        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component)
        {
            return Trigger(component.gameObject).triggerEnter;
        }

        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this Component component)
        {
            return Trigger(component.gameObject).triggerStay;
        }

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component)
        {
            return Trigger(component.gameObject).triggerExit;
        }

        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this Component component)
        {
            return Trigger(component.gameObject).collisionEnter;
        }

        public static IObservable<Collision2D> OnCollisionStay2DAsObservable(this Component component)
        {
            return Trigger(component.gameObject).collisionStay;
        }
    }

    sealed class ObservableTrigger : MonoBehaviour
    {
        internal readonly UnitSubject update = new UnitSubject(), enable = new UnitSubject(), disable = new UnitSubject();
        internal readonly ColliderSubject triggerEnter = new ColliderSubject(), triggerStay = new ColliderSubject(),
            triggerExit = new ColliderSubject();
        internal readonly CollisionSubject collisionEnter = new CollisionSubject(), collisionStay = new CollisionSubject();

        void Update() { update.OnNext(default(Unit)); }
        void OnEnable() { enable.OnNext(default(Unit)); }
        void OnDisable() { disable.OnNext(default(Unit)); }
        void OnTriggerEnter2D(Collider2D other) { triggerEnter.OnNext(other); }
        void OnTriggerStay2D(Collider2D other) { triggerStay.OnNext(other); }
        void OnTriggerExit2D(Collider2D other) { triggerExit.OnNext(other); }
        void OnCollisionEnter2D(Collision2D collision) { collisionEnter.OnNext(collision); }
        void OnCollisionStay2D(Collision2D collision) { collisionStay.OnNext(collision); }

        void OnDestroy()
        {
            update.OnCompleted();
            enable.OnCompleted();
            disable.OnCompleted();
            triggerEnter.OnCompleted();
            triggerStay.OnCompleted();
            triggerExit.OnCompleted();
            collisionEnter.OnCompleted();
            collisionStay.OnCompleted();
        }
    }
}
