// Stand-in for UniRx (Unity side): MainThreadDispatcher, coroutine bridges, frame-time operators,
// AddTo / TakeUntilDestroy, ObserveEveryValueChanged and Button.OnClickAsObservable.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
	/// <summary>
	/// Hidden engine object that runs the library's coroutines and its per-frame work (timers,
	/// delays, polling) from Update, on the engine's frame time. Re-created when destroyed.
	/// </summary>
	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		readonly List<Func<bool>> work = new List<Func<bool>>();

		// One made while the engine resets is not stepped afterwards, so the next use makes a new one.
		static MainThreadDispatcher() { EngineHost.Resetting += () => instance = null; }

		static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		internal static new Coroutine StartCoroutine(IEnumerator routine)
		{
			return ((MonoBehaviour)Instance).StartCoroutine(routine);
		}

		/// <summary>Calls step once a frame until it returns true or the result is disposed.</summary>
		internal static IDisposable EveryFrame(Func<bool> step)
		{
			var handle = new Slot();
			Instance.work.Add(() => handle.IsDisposed || step());
			return handle;
		}

		/// <summary>Runs the action once the given game time and frame count have passed.</summary>
		internal static IDisposable After(float seconds, int frames, Action action)
		{
			var time = Time.time + seconds - 0.0001f;
			var frame = Time.frameCount + frames;
			return EveryFrame(() =>
			{
				if (Time.time < time || Time.frameCount < frame) return false;
				action();
				return true;
			});
		}

		void Update()
		{
			foreach (var step in work.ToArray())
			{
				bool finished;
				try { finished = step(); }
				catch (Exception e) { Debug.LogException(e); finished = true; }
				if (finished) work.Remove(step);
			}
		}

		void OnDestroy()
		{
			work.Clear();
			if (instance == this) instance = null;
		}
	}

	public static partial class Observable
	{
		// ---- coroutines ----

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return FromCoroutine<Unit>((o, cancel) => RunToUnit(coroutine(), o, publishEveryYield));
		}

		/// <summary>The coroutine gets the observer to report on and a token set when unsubscribed.</summary>
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
		{
			return Create<T>(o =>
			{
				var cancel = new Slot();
				MainThreadDispatcher.StartCoroutine(Cancellable(coroutine(o, new CancellationToken(cancel)), o, cancel));
				return cancel;
			});
		}

		/// <summary>Runs one coroutine per value; completes when the source and all of them have.</summary>
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<T, IEnumerator> coroutine)
		{
			return source.SelectMany(x => FromCoroutine(() => coroutine(x)));
		}

		static IEnumerator RunToUnit(IEnumerator coroutine, IObserver<Unit> observer, bool publishEveryYield)
		{
			while (coroutine.MoveNext())
			{
				if (publishEveryYield) observer.OnNext(Unit.Default);
				yield return coroutine.Current;
			}
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		static IEnumerator Cancellable<T>(IEnumerator coroutine, IObserver<T> observer, Slot cancel)
		{
			while (!cancel.IsDisposed)
			{
				bool more;
				Exception error = null;
				try { more = coroutine.MoveNext(); }
				catch (Exception e) { more = false; error = e; }
				if (error != null) observer.OnError(error);
				if (!more || cancel.IsDisposed) yield break;
				yield return coroutine.Current;
			}
		}

		/// <summary>Starts a coroutine on the dispatcher that subscribes and ends when the stream ends.</summary>
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, CancellationToken cancel = default(CancellationToken))
		{
			return source.StartAsCoroutine(null, null, cancel);
		}

		/// <summary>onResult gets the last value when the stream completes after sending one.</summary>
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, CancellationToken cancel = default(CancellationToken))
		{
			return source.StartAsCoroutine(onResult, null, cancel);
		}

		/// <summary>Without onError an error is thrown inside the coroutine.</summary>
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, Action<Exception> onError, CancellationToken cancel = default(CancellationToken))
		{
			return MainThreadDispatcher.StartCoroutine(AwaitLast(source, onResult, onError, cancel));
		}

		static IEnumerator AwaitLast<T>(IObservable<T> source, Action<T> onResult, Action<Exception> onError, CancellationToken cancel)
		{
			var running = true;
			var hasValue = false;
			var value = default(T);
			Exception error = null;
			using (source.Subscribe(x => { hasValue = true; value = x; }, e => { error = e; running = false; }, () => running = false))
			{
				while (running && !cancel.IsCancellationRequested) yield return null;
			}
			if (cancel.IsCancellationRequested) yield break;
			if (error != null)
			{
				if (onError == null) throw error;
				onError(error);
			}
			else if (hasValue && onResult != null)
			{
				onResult(value);
			}
		}

		// ---- frame time ----

		/// <summary>Emits 0 after dueTime (game time), then 1, 2, ... every period.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
		{
			return Create<long>(o =>
			{
				var at = Time.time + (float)dueTime.TotalSeconds - 0.0001f;
				long count = 0;
				return MainThreadDispatcher.EveryFrame(() =>
				{
					if (Time.time < at) return false;
					o.OnNext(count++);
					at += (float)period.TotalSeconds;
					return false;
				});
			});
		}

		/// <summary>Shifts every value and the completion by dueTime of game time; errors pass at once.</summary>
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return DelayCore(source, (float)dueTime.TotalSeconds, 0);
		}

		/// <summary>Shifts every value and the completion by frameCount frames.</summary>
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
		{
			return DelayCore(source, 0f, frameCount);
		}

		static IObservable<T> DelayCore<T>(IObservable<T> source, float seconds, int frames)
		{
			return Create<T>(o =>
			{
				var group = new CompositeDisposable();
				group.Add(source.Subscribe(
					x => group.Add(MainThreadDispatcher.After(seconds, frames, () => o.OnNext(x))),
					o.OnError,
					() => group.Add(MainThreadDispatcher.After(seconds, frames, o.OnCompleted))));
				return group;
			});
		}

		/// <summary>Passes a value, then drops values for the given game time.</summary>
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var open = float.MinValue;
				return source.Subscribe(x =>
				{
					if (Time.time < open) return;
					open = Time.time + (float)dueTime.TotalSeconds - 0.0001f;
					o.OnNext(x);
				}, o.OnError, o.OnCompleted);
			});
		}

		/// <summary>Emits the selected value now and again on each frame where it changed; completes
		/// when the source is a destroyed engine object.</summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
			where TSource : class
		{
			return Create<TProperty>(o =>
			{
				var comparer = EqualityComparer<TProperty>.Default;
				var last = propertySelector(source);
				o.OnNext(last);
				return MainThreadDispatcher.EveryFrame(() =>
				{
					var engineObject = source as UnityEngine.Object;
					if ((object)engineObject != null && engineObject == null)
					{
						o.OnCompleted();
						return true;
					}
					var value = propertySelector(source);
					if (!comparer.Equals(last, value))
					{
						last = value;
						o.OnNext(value);
					}
					return false;
				});
			});
		}

		// ---- engine objects ----

		/// <summary>Completes the stream when the component's object is destroyed.</summary>
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
		{
			return TakeUntil(source, ObservableDestroyTrigger.Of(target.gameObject).OnDestroyAsObservable());
		}
	}

	public static class DisposableExtensions
	{
		/// <summary>Disposes it when the object is destroyed (at once if it already is).</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			ObservableDestroyTrigger.Of(gameObject).AddDisposableOnDestroy(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			return disposable.AddTo(component == null ? null : component.gameObject);
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Observable.Create<Unit>(o =>
			{
				UnityAction handler = () => o.OnNext(Unit.Default);
				button.onClick.AddListener(handler);
				return Disposable.Create(() => button.onClick.RemoveListener(handler));
			});
		}
	}
}
