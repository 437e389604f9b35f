// Stand-in for UniRx (reactive values): ReactiveProperty and its typed forms, ReactiveDictionary.
using System;
using System.Collections.Generic;

namespace UniRx
{
	/// <summary>A value that notifies subscribers when it changes; a new subscriber gets the current
	/// value first.</summary>
	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>
	{
		[UnityEngine.SerializeField]
		T value;

		[NonSerialized]
		Subject<T> changed;

		public ReactiveProperty() { }

		public ReactiveProperty(T initialValue) { value = initialValue; }

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				if (changed != null) changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (changed == null) changed = new Subject<T>();
			var subscription = changed.Subscribe(observer);
			observer.OnNext(value);
			return subscription;
		}
	}

	[Serializable]
	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty() { }
		public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
	}

	/// <summary>
	/// Carries no OldValue, unlike UniRx's DictionaryReplaceEvent, which has Key, OldValue and
	/// NewValue.
	/// </summary>
	public struct DictionaryReplaceEvent<TKey, TValue>
	{
		public DictionaryReplaceEvent(TKey key, TValue newValue) : this()
		{
			Key = key; NewValue = newValue;
		}

		public TKey Key { get; private set; }
		public TValue NewValue { get; private set; }
	}

	/// <summary>A dictionary that reports replaced values.</summary>
	[Serializable]
	public class ReactiveDictionary<TKey, TValue>
	{
		readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();

		[NonSerialized]
		Subject<DictionaryReplaceEvent<TKey, TValue>> replace;

		/// <summary>Setting an existing key notifies ObserveReplace.</summary>
		public TValue this[TKey key]
		{
			get { return inner[key]; }
			set
			{
				// A new key is added with no notification in this stub; UniRx's ReactiveDictionary
				// reports it through ObserveAdd, which this stub lacks.
				if (!inner.ContainsKey(key)) { inner[key] = value; return; }
				inner[key] = value;
				if (replace != null) replace.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, value));
			}
		}

		public Dictionary<TKey, TValue>.ValueCollection Values { get { return inner.Values; } }

		public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace()
		{
			return replace ?? (replace = new Subject<DictionaryReplaceEvent<TKey, TValue>>());
		}
	}
}
