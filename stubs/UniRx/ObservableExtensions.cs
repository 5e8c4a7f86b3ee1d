// UniRx's two Subscribe overloads (working replacement for UniRx over System.Reactive). They are in the
// global namespace, not in UniRx: for code in the global namespace an extension declared there is found
// before System.ObservableExtensions (imported by `using System;`), so there is no ambiguity, and files
// that import only UniRx see it too.
using System;

public static class ObservableExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
    {
        return System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
    }
}
