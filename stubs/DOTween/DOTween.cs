// Stand-in for DOTween (DG.Tweening): tweens and sequences interpolated on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Only Linear, InSine and OutQuad exist in this stub, while DOTween has many more, such as
	/// InOutSine and OutBack.
	/// </summary>
	public enum Ease { Linear, InSine, OutQuad }

	public abstract class Tween
	{
		/// <summary>
		/// A plain Action in this stub, whereas DOTween declares this field with its own
		/// TweenCallback delegate type.
		/// </summary>
		public Action onComplete;
		internal float delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal bool nested, started, completed, killed;
		internal UnityEngine.Object target;
		internal abstract float Duration { get; }

		protected Tween(UnityEngine.Object target)
		{
			this.target = target;
			DOTween.Add(this);
		}

		internal bool TargetLost { get { return !ReferenceEquals(target, null) && target == null; } }

		// Moves the tween to `time` seconds after it was started (delay included).
		internal void Goto(float time)
		{
			if (killed || completed || time < delay)
			{
				return;
			}
			if (TargetLost)
			{
				killed = true;
				return;
			}
			// A frame's worth of float drift still counts as reaching the end.
			var local = time - delay >= Duration - 1e-4f ? Duration : time - delay;
			if (!started)
			{
				started = true;
				OnStart();
			}
			Apply(local);
			if (local >= Duration)
			{
				completed = true;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}

		protected virtual void OnStart() { }
		protected abstract void Apply(float local);

		internal static float Eased(Ease ease, float p)
		{
			switch (ease)
			{
				case Ease.InSine: return 1f - (float)Math.Cos(p * Math.PI / 2);
				case Ease.OutQuad: return p * (2f - p);
				default: return p;
			}
		}
	}

	public class Tweener : Tween
	{
		readonly float duration;
		readonly Func<Action<float>> begin;
		Action<float> setter;

		// begin reads the start value when the tween starts and returns the setter for progress 0..1.
		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin) : base(target)
		{
			this.duration = duration;
			this.begin = begin;
		}

		internal override float Duration { get { return duration; } }
		protected override void OnStart() { setter = begin(); }
		protected override void Apply(float local)
		{
			setter(Eased(ease, duration <= 0f ? 1f : local / duration));
		}
	}

	public class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
		float lastStart;

		internal Sequence() : base(null) { ease = Ease.Linear; }

		internal override float Duration
		{
			get
			{
				var d = 0f;
				foreach (var i in items)
				{
					d = Math.Max(d, i.Key + i.Value.delay + i.Value.Duration);
				}
				return d;
			}
		}

		public Sequence Append(Tween t)
		{
			return Put(Duration, t);
		}

		public Sequence Join(Tween t)
		{
			return Put(lastStart, t);
		}

		Sequence Put(float atPosition, Tween t)
		{
			t.nested = true;
			lastStart = atPosition;
			items.Add(new KeyValuePair<float, Tween>(atPosition, t));
			return this;
		}

		protected override void Apply(float local)
		{
			foreach (var i in items.ToArray())
			{
				if (local >= i.Key)
				{
					i.Value.Goto(local - i.Key);
				}
			}
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		internal static void Add(Tween t)
		{
			EngineHost.Tick -= Step;
			EngineHost.Tick += Step;
			EngineHost.Resetting -= tweens.Clear;
			EngineHost.Resetting += tweens.Clear;
			tweens.Add(t);
		}

		static void Step()
		{
			foreach (var t in tweens.ToArray())
			{
				if (!t.nested)
				{
					t.elapsed += Time.deltaTime;
					t.Goto(t.elapsed);
				}
			}
			tweens.RemoveAll(t => t.nested || t.killed || t.completed);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}
	}

	public static class DOVirtual
	{
		public static Tweener Float(float from, float to, float duration, Action<float> onVirtualUpdate)
		{
			return new Tweener(null, duration, () => p => onVirtualUpdate(from + (to - from) * p));
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, Action action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Value(UnityEngine.Object target, Func<float> get, Action<float> set, float to, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				var from = get();
				return p => set(from + (to - from) * p);
			});
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Value(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Value(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return Value(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				var from = target.localScale;
				return p => target.localScale = from + (endValue - from) * p;
			});
		}
	}
}
