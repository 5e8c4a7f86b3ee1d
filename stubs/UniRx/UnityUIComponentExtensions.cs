// UniRx's UI helpers: a Button's clicks as a stream, and a stream written into a Text.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction onClick = () => observer.OnNext(default(Unit));
                button.onClick.AddListener(onClick);
                return () => button.onClick.RemoveListener(onClick);
            });
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
        {
            return source.Subscribe(x => text.text = x.ToString());
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector)
        {
            return source.Subscribe(x => text.text = selector(x));
        }
    }
}
