// Small battle UI pieces of the game: state labels, 2D positions of the guardians, status icon
// rows, the animator-end helper, the sound-effect player (state only: no audio here) and a
// play-once effect helper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>A state label ("chain", "weak", ...): pops in, stays, fades out and is destroyed.</summary>
	public class StateTextController : MonoBehaviour
	{
		public void Fade()
		{
			var image = GetComponent<Image>();
			var rt = GetComponent<RectTransform>();
			LeanTween.scale(rt, new Vector2(1f, 1f), 0.2f).setFrom(new Vector2(1.5f, 1.5f));
			LeanTween.value(gameObject, 1f, 0f, 0.4f)
				.setDelay(0.8f)
				.setOnUpdate((float a) => image.SetAlpha(a))
				.setOnComplete(() => Destroy(gameObject));
		}
	}

	/// <summary>
	/// Where the guardians stand on the 2D battle layer. Each slot (by guardian index) may have
	/// children named after NullPartsType marking its parts.
	/// </summary>
	public class Battle2DController : MonoBehaviour
	{
		static Battle2DController instance;

		public RectTransform[] slots;

		void Awake()
		{
			instance = this;
		}

		public static Vector2 GetScreenPosition(int who, NullPartsType part)
		{
			var slot = instance.slots[who];
			var pos = slot.anchoredPosition;
			var partTr = slot.Find(part.ToString());
			if (partTr != null)
				pos += partTr.GetComponent<RectTransform>().anchoredPosition;
			return pos;
		}
	}

	/// <summary>Row of buff, debuff and abnormality icons; icons about to expire flash.</summary>
	public class BuffIconController : MonoBehaviour
	{
		[SerializeField]
		GameObject iconRes;

		List<KeyValuePair<int, Image>> icons = new List<KeyValuePair<int, Image>>();
		HashSet<int> flashing = new HashSet<int>();

		public int Count { get { return icons.Count; } }

		/// <summary>One icon per ability id; abilities without a status effect add none.</summary>
		public void AddIcon(Ability abi)
		{
			if (abi == null || (!abi.IsBuffDebuff() && abi.proc == 0) || icons.Any(x => x.Key == abi.ID))
				return;
			var obj = gameObject.Add(iconRes);
			obj.name = "icon" + abi.ID;
			var image = obj.GetComponent<Image>();
			image.sprite = StaticDataExt.BuffIconSprite(abi);
			icons.Add(new KeyValuePair<int, Image>(abi.ID, image));
		}

		public void RemoveIcon(int abilityId)
		{
			foreach (var icon in icons.Where(x => x.Key == abilityId).ToList())
			{
				Destroy(icon.Value.gameObject);
				icons.Remove(icon);
			}
			flashing.Remove(abilityId);
		}

		public void RemoveAll()
		{
			foreach (var icon in icons)
				Destroy(icon.Value.gameObject);
			icons.Clear();
			flashing.Clear();
		}

		public void FlashingIcon(int abilityId)
		{
			flashing.Add(abilityId);
		}

		public void DeleteFlashingIcon(int abilityId)
		{
			if (flashing.Remove(abilityId))
				foreach (var icon in icons.Where(x => x.Key == abilityId))
					icon.Value.SetAlpha(1f);
		}

		public bool IsFlashing(int abilityId) { return flashing.Contains(abilityId); }

		void Update()
		{
			// Alpha swings between 1 and 0.2 once a second.
			float a = 0.2f + 0.8f * (float)Math.Abs(Math.Cos(Time.time * Math.PI));
			foreach (var icon in icons.Where(x => flashing.Contains(x.Key)))
				icon.Value.SetAlpha(a);
		}
	}

	/// <summary>
	/// An object animated by its Animator: the clip plays while the animator is enabled and ends
	/// after clipLength seconds; then the clip's end events (method names on this object's
	/// components) run and onEndAnimation emits once.
	/// </summary>
	public class UnityAnimationBase : MonoBehaviour
	{
		public Animator animator;

		[SerializeField]
		float clipLength = 1f;

		[SerializeField]
		string[] endEvents = new string[0];

		float played;
		bool ended;
		AsyncSubject<Unit> onEnd = new AsyncSubject<Unit>();

		void Awake()
		{
			if (animator == null)
				animator = GetComponent<Animator>();
		}

		public IObservable<Unit> onEndAnimation()
		{
			return onEnd;
		}

		void Update()
		{
			if (ended || animator == null || !animator.enabled)
				return;
			played += Time.deltaTime;
			if (played < clipLength)
				return;
			ended = true;
			foreach (var name in endEvents)
				foreach (var c in GetComponents<MonoBehaviour>())
				{
					var m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (m != null)
						m.Invoke(c, null);
				}
			onEnd.OnNext(Unit.Default);
			onEnd.OnCompleted();
		}
	}

	/// <summary>Sound effects by id. Nothing is audible here: it keeps what is loaded and played.</summary>
	public class SePlayer : SingletonBase<SePlayer>
	{
		HashSet<int> loaded = new HashSet<int>();
		List<int> played = new List<int>();

		public IList<int> Played { get { return played; } }

		public IObservable<Unit> LoadAsync(int id)
		{
			return Observable.Defer(() =>
			{
				loaded.Add(id);
				return Observable.Return(Unit.Default);
			});
		}

		public void Play(int id)
		{
			if (!loaded.Contains(id))
			{
				Debug.LogWarning("SePlayer: se not loaded " + id);
				return;
			}
			played.Add(id);
		}
	}
}

namespace Codex.HadesPage.Battle.Effects
{
	public static class BattleEffects
	{
		/// <summary>Creates res under parent, waits for its animation's end and destroys it.</summary>
		public static IEnumerator PlayOnce(GameObject parent, GameObject res)
		{
			var obj = parent.Add(res);
			yield return obj.GetComponent<UnityAnimationBase>().onEndAnimation().StartAsCoroutine();
			UnityEngine.Object.Destroy(obj);
		}
	}
}
