// UniRx's AddTo: a hidden component on the GameObject disposes the subscriptions when it is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// A null GameObject throws here; UniRx's AddTo disposes the subscription at once.
        /// </summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            var onDestroy = gameObject.GetComponent<DisposeOnDestroy>();
            if (onDestroy == null) onDestroy = gameObject.AddComponent<DisposeOnDestroy>();
            onDestroy.disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return AddTo(disposable, component.gameObject);
        }
    }

    sealed class DisposeOnDestroy : MonoBehaviour
    {
        internal readonly List<IDisposable> disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (var d in disposables) d.Dispose();
        }
    }
}
