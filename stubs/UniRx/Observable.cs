// UniRx's Observable: the factories and operators the game uses, handed on to System.Reactive; the
// time-based ones run on the frame-driven scheduler (FrameDriver).
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// UniRx also counts FixedUpdate and EndOfFrame frames; this stub has only Update.
    /// </summary>
    public enum FrameCountType
    {
        Update
    }

    // Publish's result; only RefCount takes it.
    public interface IConnectableObservable<T> : IObservable<T>
    {
    }

    public static class Observable
    {
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, FrameDriver.Scheduler);
        }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, FrameDriver.Scheduler);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return Rx.Timer(dueTime, period, FrameDriver.Scheduler);
        }

        // Fires in the Update of the frame dueTimeFrameCount frames after the subscription's frame.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType)
        {
            return Rx.Defer(() =>
            {
                int due = Time.frameCount + dueTimeFrameCount;
                return Rx.Select(Rx.Take(Rx.Where(FrameDriver.EveryUpdate, _ => Time.frameCount >= due), 1), _ => 0L);
            });
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            seconds.CopyTo(all, 1);
            return Rx.Merge(all);
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Rx.AsObservable(source);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Select(source, _ => default(Unit));
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count)
        {
            return Rx.Buffer(source, count);
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count, int skip)
        {
            return Rx.Buffer(source, count, skip);
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, FrameDriver.Scheduler);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        // UniRx's Last is a stream of the last value (Rx.NET's Last blocks).
        public static IObservable<T> Last<T>(this IObservable<T> source)
        {
            return Rx.LastAsync(source);
        }

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
        {
            return new Published<T>(Rx.Publish(source));
        }

        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            // Only a connectable made by this Publish passes the cast; UniRx's RefCount takes any
            // connectable observable.
            return Rx.RefCount(((Published<T>)source).inner);
        }

        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator)
        {
            return Rx.Scan(source, accumulator);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Rx.Skip(source, count);
        }

        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.SkipUntil(source, other);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Rx.Take(source, count);
        }

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.TakeUntil(source, other);
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.TakeWhile(source, predicate);
        }

        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Throttle(source, dueTime, FrameDriver.Scheduler);
        }

        // Passes a value, then drops the values of the next dueTime (scheduler time).
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Defer(() =>
            {
                var scheduler = FrameDriver.Scheduler;
                var open = DateTimeOffset.MinValue;
                return Rx.Where(source, _ =>
                {
                    if (scheduler.Now < open) return false;
                    open = scheduler.Now + dueTime;
                    return true;
                });
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        sealed class Published<T> : IConnectableObservable<T>
        {
            internal readonly System.Reactive.Subjects.IConnectableObservable<T> inner;

            internal Published(System.Reactive.Subjects.IConnectableObservable<T> inner)
            {
                this.inner = inner;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                return inner.Subscribe(observer);
            }
        }
    }
}
