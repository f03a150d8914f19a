// Stand-in for UniRx (Reactive Extensions for Unity), which no registry serves: the types and
// operators the game calls, handed on to System.Reactive, with AddTo tied to the engine's objects.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> _inner = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => _inner.OnNext(value);
        public void OnError(Exception error) => _inner.OnError(error);
        public void OnCompleted() => _inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _inner.Subscribe(observer);
    }

    /// <summary>Disposes what it holds; what is added after Dispose is disposed at once.</summary>
    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> _items = new List<IDisposable>();
        bool _disposed;

        public void Add(IDisposable item)
        {
            if (_disposed) item.Dispose();
            else _items.Add(item);
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Clear();
        }

        /// <summary>Disposes the items and stays open for new ones.</summary>
        public void Clear()
        {
            _items.ForEach(d => d.Dispose());
            _items.Clear();
        }
    }

    public static class Observable
    {
        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ImmediateScheduler.Instance);
        public static IObservable<int> Range(int start, int count) => Rx.Range(start, count, ImmediateScheduler.Instance);
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, ImmediateScheduler.Instance);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> action) => Rx.Do(source, action);
        public static IObservable<T> Merge<T>(this IObservable<T> source, params IObservable<T>[] others) => Rx.Merge(source, Rx.Merge(others));
        public static IObservable<A> Scan<T, A>(this IObservable<T> source, A seed, Func<A, T, A> f) => Rx.Scan(source, seed, f);
        public static IObservable<R> Zip<T, U, R>(this IObservable<T> source, IObservable<U> other, Func<T, U, R> f) => Rx.Zip(source, other, f);
        /// <summary>The first item, then completion.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.Take(source, 1);
        public static IObservable<A> Aggregate<T, A>(this IObservable<T> source, A seed, Func<A, T, A> f) => Rx.Aggregate(source, seed, f);
        public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> action) =>
            Rx.Select(Rx.LastOrDefaultAsync(Rx.Do(source, action)), _ => Unit.Default);
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposed when the GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            gameObject._disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);
    }
}

namespace UniRx.Triggers
{
    /// <summary>Fed by the engine's 2D trigger messages on its GameObject.</summary>
    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        readonly Subject<Collider2D> _enter = new Subject<Collider2D>(), _stay = new Subject<Collider2D>(), _exit = new Subject<Collider2D>();
        void OnTriggerEnter2D(Collider2D other) => _enter.OnNext(other);
        void OnTriggerStay2D(Collider2D other) => _stay.OnNext(other);
        void OnTriggerExit2D(Collider2D other) => _exit.OnNext(other);
        public IObservable<Collider2D> OnTriggerEnter2DAsObservable() => _enter;
        public IObservable<Collider2D> OnTriggerStay2DAsObservable() => _stay;
        public IObservable<Collider2D> OnTriggerExit2DAsObservable() => _exit;
    }

    /// <summary>Fed by its Update.</summary>
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        readonly Subject<Unit> _update = new Subject<Unit>();
        void Update() => _update.OnNext(Unit.Default);
        public IObservable<Unit> UpdateAsObservable() => _update;
    }
}
