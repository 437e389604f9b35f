// Stand-in for UniRx (Observable): factories, Subscribe overloads and the operators the game uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniRx
{
	public static partial class Observable
	{
		// An exception thrown by a selector or side effect goes to OnError, like the library does.
		static bool Guard(Action action, Action<Exception> onError)
		{
			try { action(); return true; }
			catch (Exception e) { onError(e); return false; }
		}

		static readonly Action<Exception> Rethrow = e => { throw e; };
		static readonly Action Nop = () => { };

		// ---- factories ----

		internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			// Create is internal in this stub; UniRx's Observable.Create is public.
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<T> Return<T>(T value)
		{
			return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
		}

		public static IObservable<Unit> ReturnUnit() { return Return(Unit.Default); }

		public static IObservable<T> Empty<T>()
		{
			return Create<T>(o => { o.OnCompleted(); return Disposable.Empty; });
		}

		public static IObservable<T> Throw<T>(Exception error)
		{
			return Create<T>(o => { o.OnError(error); return Disposable.Empty; });
		}

		public static IObservable<T> Defer<T>(Func<IObservable<T>> factory)
		{
			return Create<T>(o =>
			{
				IObservable<T> source = null;
				if (!Guard(() => source = factory(), o.OnError)) return Disposable.Empty;
				return source.Subscribe(o.OnNext, o.OnError, o.OnCompleted);
			});
		}

		// ---- subscribe ----

		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(_ => { }, Rethrow, Nop);
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(onNext, Rethrow, Nop);
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			var safe = new SafeObserver<T>(new AnonymousObserver<T>(onNext, onError, onCompleted));
			safe.Disposable = source.Subscribe(safe);
			return safe;
		}

		// ---- single-stream operators ----

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return Create<TR>(o => source.Subscribe(x =>
			{
				var r = default(TR);
				if (Guard(() => r = selector(x), o.OnError)) o.OnNext(r);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o => source.Subscribe(x =>
			{
				var pass = false;
				if (Guard(() => pass = predicate(x), o.OnError) && pass) o.OnNext(x);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
		{
			return Create<T>(o => source.Subscribe(x =>
			{
				if (Guard(() => onNext(x), o.OnError)) o.OnNext(x);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
		{
			return Create<T>(o => source.Subscribe(o.OnNext, o.OnError, () =>
			{
				if (Guard(onCompleted, o.OnError)) o.OnCompleted();
			}));
		}

		public static IObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(o.OnNext, o.OnError, o.OnCompleted));
		}

		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
		{
			return source.Select(_ => Unit.Default);
		}

		/// <summary>First value then completion; an empty source gives an error.</summary>
		public static IObservable<T> First<T>(this IObservable<T> source) { return FirstCore(source, true); }

		/// <summary>First value then completion; an empty source gives default(T).</summary>
		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) { return FirstCore(source, false); }

		static IObservable<T> FirstCore<T>(IObservable<T> source, bool throwOnEmpty)
		{
			return Create<T>(o => source.Subscribe(x => { o.OnNext(x); o.OnCompleted(); }, o.OnError, () =>
			{
				if (throwOnEmpty)
				{
					o.OnError(new InvalidOperationException("sequence is empty"));
					return;
				}
				o.OnNext(default(T));
				o.OnCompleted();
			}));
		}

		/// <summary>
		/// TakeUntil is private here, where UniRx exposes it as a public extension method.
		/// </summary>
		static IObservable<T> TakeUntil<T, TOther>(IObservable<T> source, IObservable<TOther> other)
		{
			return Create<T>(o => new CompositeDisposable(
				other.Subscribe(_ => o.OnCompleted(), o.OnError, Nop),
				source.Subscribe(o.OnNext, o.OnError, o.OnCompleted)));
		}

		/// <summary>Runs the action for each value; emits one Unit when the source completes.</summary>
		public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> onNext)
		{
			return Create<Unit>(o => source.Subscribe(x => Guard(() => onNext(x), o.OnError), o.OnError, () =>
			{
				o.OnNext(Unit.Default);
				o.OnCompleted();
			}));
		}

		// On an error of type TException, switches to the stream the handler returns.
		static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
			where TException : Exception
		{
			// Catch is private in this stub, though UniRx exposes it as a public extension method.
			return Create<T>(o =>
			{
				var serial = new Slot();
				var first = new Slot();
				serial.Disposable = first;
				first.Disposable = source.Subscribe(o.OnNext, e =>
				{
					var error = e as TException;
					if (error == null) { o.OnError(e); return; }
					IObservable<T> next = null;
					if (!Guard(() => next = errorHandler(error), o.OnError)) return;
					serial.Disposable = next.Subscribe(o.OnNext, o.OnError, o.OnCompleted);
				}, o.OnCompleted);
				return serial;
			});
		}

		/// <summary>On an error of type TException, runs the action and completes.</summary>
		public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
			where TException : Exception
		{
			return Catch<T, TException>(source, e => { errorAction(e); return Empty<T>(); });
		}

		// ---- combining ----

		/// <summary>Mirrors whichever source sends a message first and drops the other.</summary>
		public static IObservable<T> Amb<T>(this IObservable<T> first, IObservable<T> second)
		{
			return Create<T>(o =>
			{
				var winner = 0;
				var slots = new[] { new Slot(), new Slot() };
				var sources = new[] { first, second };
				for (var i = 0; i < 2; i++)
				{
					var me = i + 1;
					Func<bool> win = () =>
					{
						if (winner == 0) { winner = me; slots[2 - me].Dispose(); }
						return winner == me;
					};
					slots[i].Disposable = sources[i].Subscribe(
						x => { if (win()) o.OnNext(x); },
						e => { if (win()) o.OnError(e); },
						() => { if (win()) o.OnCompleted(); });
				}
				return new CompositeDisposable(slots);
			});
		}

		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
		{
			return new[] { first }.Concat(seconds).Merge();
		}

		/// <summary>Values of all sources as they come; completes when every source has completed.</summary>
		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
		{
			return Create<T>(o =>
			{
				var all = sources.ToArray();
				var active = all.Length;
				var group = new CompositeDisposable();
				if (active == 0) o.OnCompleted();
				foreach (var s in all)
				{
					group.Add(s.Subscribe(o.OnNext, o.OnError, () => { if (--active == 0) o.OnCompleted(); }));
				}
				return group;
			});
		}

		/// <summary>Subscribes to an inner stream per value; completes when the source and every inner
		/// stream have completed.</summary>
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
		{
			return Create<TR>(o =>
			{
				var group = new CompositeDisposable();
				var active = 1;
				Action done = () => { if (--active == 0) o.OnCompleted(); };
				var outer = new Slot();
				group.Add(outer);
				outer.Disposable = source.Subscribe(x =>
				{
					IObservable<TR> inner = null;
					if (!Guard(() => inner = selector(x), o.OnError)) return;
					active++;
					var slot = new Slot();
					group.Add(slot);
					slot.Disposable = inner.Subscribe(o.OnNext, o.OnError, () => { group.Remove(slot); done(); });
				}, o.OnError, done);
				return group;
			});
		}

		/// <summary>Emits a list of the latest values of all sources once each has sent one, and again
		/// on every change.</summary>
		public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources)
		{
			return Create<IList<T>>(o =>
			{
				var n = sources.Length;
				var values = new T[n];
				var has = new bool[n];
				int ready = 0, completed = 0;
				var group = new CompositeDisposable();
				for (var i = 0; i < n; i++)
				{
					var k = i;
					group.Add(sources[k].Subscribe(x =>
					{
						if (!has[k]) { has[k] = true; ready++; }
						values[k] = x;
						if (ready == n) o.OnNext(values.ToList());
					}, o.OnError, () => { if (++completed == n) o.OnCompleted(); }));
				}
				return group;
			});
		}

		// One array of each source's last value once all have completed.
		static IObservable<T[]> WhenAllCore<T>(IObservable<T>[] sources)
		{
			return Create<T[]>(o =>
			{
				var values = new T[sources.Length];
				var left = sources.Length;
				var group = new CompositeDisposable();
				if (left == 0) { o.OnNext(values); o.OnCompleted(); }
				for (var i = 0; i < sources.Length; i++)
				{
					var k = i;
					group.Add(sources[k].Subscribe(x => values[k] = x, o.OnError, () =>
					{
						if (--left > 0) return;
						o.OnNext(values);
						o.OnCompleted();
					}));
				}
				return group;
			});
		}

		/// <summary>One Unit once every source has completed (at once for none).</summary>
		public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
		{
			return WhenAllCore(sources).AsUnitObservable();
		}

		public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources)
		{
			return WhenAll(sources.ToArray());
		}
	}
}
