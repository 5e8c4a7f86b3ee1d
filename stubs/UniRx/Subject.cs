// UniRx's Subject<T> (over System.Reactive's subject).
using System;

namespace UniRx
{
    /// <summary>
    /// Has no OnCompleted or OnError, unlike UniRx's Subject.
    /// </summary>
    public class Subject<T> : IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value)
        {
            inner.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return inner.Subscribe(observer);
        }
    }
}
