// Stands in for UniRx (Reactive Extensions for Unity): Observable.Timer, ObserveEveryValueChanged,
// Subscribe and AddTo, run in game time by a "MainThreadDispatcher" object kept across scenes.
// Destroying that object drops its timers and observers; the next use makes a new one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>The object that runs timers and per-frame observers in the frame loop.</summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        class Item
        {
            public double due;            // timers
            public Action fire;           // timers
            public Func<bool> poll;       // per-frame observers (false = finished)
            public bool disposed;
        }

        static MainThreadDispatcher instance;
        [NonSerialized] readonly List<Item> items = new List<Item>();

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    instance = go.AddComponent<MainThreadDispatcher>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        internal static IDisposable AddTimer(double seconds, Action fire)
        {
            var it = new Item { due = EngineHost.gameTime + seconds, fire = fire };
            Instance.items.Add(it);
            return new ActionDisposable(() => it.disposed = true);
        }

        internal static IDisposable AddPoll(Func<bool> poll)
        {
            var it = new Item { poll = poll };
            Instance.items.Add(it);
            return new ActionDisposable(() => it.disposed = true);
        }

        /// <summary>Called by the frame loop: due timers fire, observers look for changes.</summary>
        internal static void Tick()
        {
            if (instance == null) return;
            var d = instance;
            foreach (var it in d.items.ToArray())
            {
                if (it.disposed || d != instance || d.destroyed) continue;
                if (it.poll != null)
                {
                    bool more = true;
                    EngineHost.Call(() => more = it.poll());
                    if (!more) it.disposed = true;
                }
                else if (EngineHost.gameTime >= it.due - 1e-6)
                {
                    it.disposed = true;
                    EngineHost.Call(it.fire);
                }
            }
            if (instance != null) instance.items.RemoveAll(i => i.disposed);
        }

        void OnDestroy()
        {
            items.Clear();
            if (instance == this) instance = null;
        }

        internal static void ResetAll() { instance = null; }
    }

    sealed class ActionDisposable : IDisposable
    {
        Action a;
        public ActionDisposable(Action a) { this.a = a; }
        public void Dispose() { a?.Invoke(); a = null; }
    }

    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> next;
        public AnonymousObserver(Action<T> n) { next = n; }
        public void OnNext(T v) => next?.Invoke(v);
        public void OnError(Exception e) => throw e;
        public void OnCompleted() { }
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> s) { subscribe = s; }
        public IDisposable Subscribe(IObserver<T> o) => subscribe(o);
    }

    public static class Observable
    {
        /// <summary>Emits 0 once after dueTime of game time, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) =>
            new AnonymousObservable<long>(o => MainThreadDispatcher.AddTimer(dueTime.TotalSeconds, () => { o.OnNext(0); o.OnCompleted(); }));

        /// <summary>Emits the current value on subscribe, then in each frame where it changed; ends when a Unity source is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class =>
            new AnonymousObservable<TProperty>(o =>
            {
                var cmp = EqualityComparer<TProperty>.Default;
                TProperty last = propertySelector(source);
                o.OnNext(last);
                return MainThreadDispatcher.AddPoll(() =>
                {
                    if (source is UnityEngine.Object uo && uo == null) { o.OnCompleted(); return false; }
                    var v = propertySelector(source);
                    if (!cmp.Equals(v, last)) { last = v; o.OnNext(v); }
                    return true;
                });
            });
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new AnonymousObserver<T>(onNext));
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes with the object of that component (when it is destroyed).</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            return AddTo(disposable, component.gameObject);
        }
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            (gameObject.disposables ??= new List<IDisposable>()).Add(disposable);
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Stands in for UniRx.Triggers: the game imports the namespace and calls nothing in it.</summary>
    public static class ObservableTriggerExtensions { }
}
