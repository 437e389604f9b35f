using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// The sparkle shown over a header icon while a value counts up: rises and fades in, pulses
	/// the icon, then fades out.
	/// </summary>
	public class CountUpParticle : MonoBehaviour
	{
		CountUp.debug__ param;

		CanvasGroup Group
		{
			get
			{
				var group = GetComponent<CanvasGroup>();
				return group != null ? group : gameObject.AddComponent<CanvasGroup>();
			}
		}

		public IObservable<Unit> StartEffect(CountUp.debug__ param)
		{
			this.param = param;
			var rect = GetComponent<RectTransform>();
			var group = Group;
			group.alpha = 0f;
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, param.offsetY);

			var seq = DOTween.Sequence();
			seq.Append(group.DOFade(1f, param.fadeIn_duration));
			seq.Join(DOVirtual.Float(param.offsetY, param.offsetY + param.moveY, param.fadeIn_duration,
				y => rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y)));
			return seq.onCompleteAsObservable().AsUnitObservable();
		}

		/// <summary>
		/// Pulses the icon count times, then fades the particle out over duration. Uses the
		/// settings given to StartEffect.
		/// </summary>
		public IObservable<Unit> VibratoIcon(Transform icon, int count, float duration)
		{
			var baseScale = icon.localScale;
			var seq = DOTween.Sequence();
			for (var i = 0; i < count; i++)
			{
				seq.Append(icon.DOScale(baseScale * param.scale, param.vibrato_duration).SetDelay(param.vibrato_interval));
				seq.Append(icon.DOScale(baseScale, param.vibrato_duration));
			}
			seq.Append(Group.DOFade(0f, duration));
			return seq.onCompleteAsObservable().AsUnitObservable();
		}

		public void Destroy()
		{
			Destroy(gameObject);
		}
	}
}
