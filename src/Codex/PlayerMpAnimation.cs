/*
 * Plays a single shrink from 1.4 to normal scale over 0.6 seconds on the object it is attached to,
 * then destroys that object and reports the completion through an observable.
 */
namespace Codex
{
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	public class PlayerMpAnimation : MonoBehaviour
	{
		private RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
		private Image image { get { return GetComponent<Image>(); } }

		private void Awake()
		{
		}

		public IObservable<LTDescr> StartAnimationAsync()
		{
			LTDescr tweenAttributes = LeanTween.scale(this.rectTransform, new Vector2(1f, 1f), 0.6f);
			tweenAttributes.setFrom(new Vector2(1.4f, 1.4f));
			tweenAttributes.setEase(LeanTweenType.easeInQuart);
			tweenAttributes.setDestroyOnComplete(true);
			return tweenAttributes.OnCompleteAsync();

		}
	}
}
