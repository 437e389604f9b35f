/*
 * Plays a stage-open animation and reports its end once, whether the animation finishes or Skip is
 * called. PlayEffect enables the animator and returns an observable built from both sources. Skip
 * fades the canvas group out over 0.1 seconds, stops the animator and signals the end.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Codex
{
    public class StageOpenEffect : Object2D
    {
        [SerializeField]
        private UnityAnimationBase _animeBase;

        private Subject<Unit> onComplete = new Subject<Unit>();

        public IObservable<Unit> PlayEffect()
        {
            _animeBase.animator.enabled = true;
            return onAnimationComplete();
        }


        public void Skip()
        {
            canvasGroup.DOFade(0.0f, 0.1f);
            _animeBase.animator.enabled = false;
            onComplete.OnNext(Unit.Default);
            onComplete.OnCompleted();
        }

        private IObservable<Unit> onAnimationComplete()
        {
            // Amb follows whichever source emits first, and FirstOrDefault ends the stream after
            // one value, so a subscriber gets one Unit.
            return _animeBase.onEndAnimation()
                .AsUnitObservable()
                .Amb(onComplete.AsObservable())
                .FirstOrDefault();
        }
    }
}
