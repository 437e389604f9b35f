using DG.Tweening;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Completion of DOTween and LeanTween tweens as streams: emit the tween once, after its own
	/// completion callback, then complete.
	/// </summary>
	public static class TweenExtensions
	{
		public static IObservable<Tween> onCompleteAsObservable(this Tween tween)
		{
			var subject = new AsyncSubject<Tween>();
			var previous = tween.onComplete;
			tween.onComplete = () =>
			{
				if (previous != null)
				{
					previous();
				}
				subject.OnNext(tween);
				subject.OnCompleted();
			};
			return subject;
		}

		public static IObservable<LTDescr> OnCompleteAsync(this LTDescr descr)
		{
			var subject = new AsyncSubject<LTDescr>();
			var previous = descr.onComplete;
			descr.onComplete = () =>
			{
				if (previous != null)
				{
					previous();
				}
				subject.OnNext(descr);
				subject.OnCompleted();
			};
			return subject;
		}
	}
}
