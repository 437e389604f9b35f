// Stand-in for UniRx (core): observable and observer interfaces, Unit, Tuple, CancellationToken,
// disposables and subjects.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public interface IObservable<out T>
	{
		IDisposable Subscribe(IObserver<T> observer);
	}

	public interface IObserver<in T>
	{
		void OnNext(T value);
		void OnError(Exception error);
		void OnCompleted();
	}

	[Serializable]
	public struct Unit
	{
		public static readonly Unit Default = new Unit();
	}

	public struct Tuple<T1, T2>
	{
		public Tuple(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }

		public T1 Item1 { get; private set; }
		public T2 Item2 { get; private set; }
	}

	public static class Tuple
	{
		public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2) { return new Tuple<T1, T2>(item1, item2); }
	}

	public struct CancellationToken
	{
		readonly Slot source;

		internal CancellationToken(Slot source) { this.source = source; }

		public bool IsCancellationRequested { get { return source != null && source.IsDisposed; } }
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = new Slot();

		public static IDisposable Create(Action dispose) { return new Slot(dispose); }
	}

	/// <summary>
	/// Holds one disposable at a time; a newly set one replaces (and disposes) the previous one, and
	/// once this is disposed anything set is disposed at once. Also a plain cancel flag.
	/// </summary>
	internal class Slot : IDisposable
	{
		IDisposable current;
		Action onDispose;

		public Slot(Action onDispose = null) { this.onDispose = onDispose; }

		public bool IsDisposed { get; private set; }

		public IDisposable Disposable
		{
			set
			{
				if (IsDisposed) { if (value != null) value.Dispose(); return; }
				var old = current;
				current = value;
				if (old != null) old.Dispose();
			}
		}

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			var c = current; var a = onDispose;
			current = null; onDispose = null;
			if (c != null) c.Dispose();
			if (a != null) a();
		}
	}

	public sealed class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> list = new List<IDisposable>();

		public CompositeDisposable(params IDisposable[] disposables) { list.AddRange(disposables); }

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Nothing rejects a null item here, while UniRx's CompositeDisposable.Add throws
		/// ArgumentNullException for one.
		/// </summary>
		public void Add(IDisposable item)
		{
			if (IsDisposed) item.Dispose();
			else list.Add(item);
		}

		/// <summary>Removes and disposes the item.</summary>
		public bool Remove(IDisposable item)
		{
			if (!list.Remove(item)) return false;
			item.Dispose();
			return true;
		}

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			var items = list.ToArray();
			list.Clear();
			foreach (var d in items) d.Dispose();
		}
	}

	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted;
		}

		public void OnNext(T value) { onNext(value); }
		public void OnError(Exception error) { onError(error); }
		public void OnCompleted() { onCompleted(); }
	}

	/// <summary>
	/// Passes messages on until the first OnError/OnCompleted or until disposed; a terminal message
	/// disposes the upstream subscription.
	/// </summary>
	internal sealed class SafeObserver<T> : Slot, IObserver<T>
	{
		readonly IObserver<T> target;

		public SafeObserver(IObserver<T> target) { this.target = target; }

		public void OnNext(T value) { if (!IsDisposed) target.OnNext(value); }

		public void OnError(Exception error)
		{
			if (IsDisposed) return;
			Dispose();
			target.OnError(error);
		}

		public void OnCompleted()
		{
			if (IsDisposed) return;
			Dispose();
			target.OnCompleted();
		}
	}

	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var safe = new SafeObserver<T>(observer);
			safe.Disposable = subscribe(safe);
			return safe;
		}
	}

	/// <summary>Observer list and terminal state shared by the subjects.</summary>
	internal sealed class ObserverList<T>
	{
		readonly List<IObserver<T>> list = new List<IObserver<T>>();

		public bool Done;
		public Exception Error;

		public IDisposable Add(IObserver<T> observer)
		{
			list.Add(observer);
			return Disposable.Create(() => list.Remove(observer));
		}

		public void Next(T value)
		{
			foreach (var o in list.ToArray()) o.OnNext(value);
		}

		public IObserver<T>[] Finish(Exception error)
		{
			Done = true;
			Error = error;
			var all = list.ToArray();
			list.Clear();
			return all;
		}

		public void Terminate(IObserver<T> observer)
		{
			if (Error != null) observer.OnError(Error);
			else observer.OnCompleted();
		}
	}

	/// <summary>Multicasts to current subscribers; replays nothing except the terminal message.</summary>
	public class Subject<T> : IObserver<T>, IObservable<T>
	{
		/// <summary>
		/// The observer list is changed without a lock, while UniRx's Subject guards its observers
		/// with one.
		/// </summary>
		readonly ObserverList<T> observers = new ObserverList<T>();

		public void OnNext(T value) { if (!observers.Done) observers.Next(value); }

		/// <summary>
		/// A null error is taken and stored as no error, so later subscribers get OnCompleted;
		/// UniRx's Subject throws ArgumentNullException instead.
		/// </summary>
		public void OnError(Exception error)
		{
			if (observers.Done) return;
			foreach (var o in observers.Finish(error)) o.OnError(error);
		}

		public void OnCompleted()
		{
			if (observers.Done) return;
			foreach (var o in observers.Finish(null)) o.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			// A null observer is accepted and stored, while UniRx's Subject.Subscribe throws
			// ArgumentNullException for it.
			if (!observers.Done) return observers.Add(observer);
			observers.Terminate(observer);
			return Disposable.Empty;
		}
	}

	/// <summary>Emits only the last value, on completion, to current and late subscribers.</summary>
	public class AsyncSubject<T> : IObserver<T>, IObservable<T>
	{
		readonly ObserverList<T> observers = new ObserverList<T>();
		T lastValue;
		bool hasValue;

		public void OnNext(T value)
		{
			if (observers.Done) return;
			hasValue = true;
			lastValue = value;
		}

		/// <summary>
		/// A null error is not rejected here either, unlike UniRx's AsyncSubject, which throws
		/// ArgumentNullException.
		/// </summary>
		public void OnError(Exception error)
		{
			if (observers.Done) return;
			foreach (var o in observers.Finish(error)) o.OnError(error);
		}

		public void OnCompleted()
		{
			if (observers.Done) return;
			foreach (var o in observers.Finish(null)) Replay(o);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (!observers.Done) return observers.Add(observer);
			if (observers.Error != null) observer.OnError(observers.Error);
			else Replay(observer);
			return Disposable.Empty;
		}

		void Replay(IObserver<T> observer)
		{
			if (hasValue) observer.OnNext(lastValue);
			observer.OnCompleted();
		}
	}
}
