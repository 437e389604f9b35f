// Stand-in for LeanTween: value/move/scale/alpha/rotate tweens and delayed calls on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only these four ease types exist in this stub, while LeanTween has many more, such as
/// easeOutQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType { linear, easeInQuad, easeInQuart, easeInBack }

public class LTDescr
{
	public Action onComplete;
	internal Action<object> onCompleteObject;
	internal GameObject gameObject;
	internal float time, delay, passed;
	internal bool started, done, destroyOnComplete;
	internal Vector3 from, to;
	internal bool hasFrom;
	internal Func<Vector3> getter;
	internal Action<Vector3> setter;
	Action<float> onUpdate;
	LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setFrom(float from) { return setFrom(new Vector3(from, 0f, 0f)); }
	public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
	public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }

	internal void Update(float dt)
	{
		passed += dt;
		if (passed < delay)
		{
			return;
		}
		if (!started)
		{
			started = true;
			if (!hasFrom && getter != null)
			{
				from = getter();
			}
		}
		var p = passed - delay >= time - 1e-4f ? 1f : (passed - delay) / time;
		var e = Eased(p);
		var v = from + (to - from) * e;
		if (setter != null)
		{
			setter(v);
		}
		if (onUpdate != null)
		{
			onUpdate(v.x);
		}
		if (p >= 1f)
		{
			done = true;
			CallOnCompletes();
			if (destroyOnComplete && gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	internal void CallOnCompletes()
	{
		if (onComplete != null)
		{
			onComplete();
		}
		if (onCompleteObject != null)
		{
			onCompleteObject(null);
		}
	}

	float Eased(float p)
	{
		switch (ease)
		{
			case LeanTweenType.easeInQuad: return p * p;
			case LeanTweenType.easeInQuart: return p * p * p * p;
			case LeanTweenType.easeInBack: return p * p * (2.70158f * p - 1.70158f);
			default: return p;
		}
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LTDescr Add(GameObject go, float time, Func<Vector3> getter, Vector3 to, Action<Vector3> setter)
	{
		EngineHost.Tick -= Step;
		EngineHost.Tick += Step;
		EngineHost.Resetting -= tweens.Clear;
		EngineHost.Resetting += tweens.Clear;
		var d = new LTDescr { gameObject = go, time = time, getter = getter, to = to, setter = setter };
		tweens.Add(d);
		return d;
	}

	static void Step()
	{
		foreach (var d in tweens.ToArray())
		{
			if (d.done)
			{
				continue;
			}
			// A tween whose object was destroyed is dropped, as LeanTween does.
			if (!ReferenceEquals(d.gameObject, null) && d.gameObject == null)
			{
				d.done = true;
				continue;
			}
			d.Update(Time.deltaTime);
		}
		tweens.RemoveAll(d => d.done);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return Add(gameObject, time, null, new Vector3(to, 0f, 0f), null).setFrom(from);
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(rectTrans.gameObject, time, () => rectTrans.anchoredPosition, to, v => rectTrans.anchoredPosition = v);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(rectTrans.gameObject, time, () => rectTrans.localScale, to, v => rectTrans.localScale = v);
	}

	public static LTDescr rotate(RectTransform rectTrans, float to, float time)
	{
		return Add(rectTrans.gameObject, time, () => new Vector3(rectTrans.localEulerAngles.z, 0f, 0f), new Vector3(to, 0f, 0f),
			v => rectTrans.localEulerAngles = new Vector3(0f, 0f, v.x));
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		var image = rectTrans.GetComponent<Image>();
		return Add(rectTrans.gameObject, time, () => new Vector3(image.color.a, 0f, 0f), new Vector3(to, 0f, 0f),
			v => { var c = image.color; c.a = v.x; image.color = c; });
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, delayTime, null, Vector3.zero, null).setOnComplete(callback);
	}

	public static void cancel(GameObject gameObject)
	{
		cancel(gameObject, false);
	}

	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		foreach (var d in tweens.ToArray())
		{
			if (!d.done && ReferenceEquals(d.gameObject, gameObject))
			{
				d.done = true;
				if (callOnComplete)
				{
					d.CallOnCompletes();
				}
			}
		}
	}
}
