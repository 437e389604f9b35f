/*
 * Detects horizontal flicks on this GameObject and publishes them as a stream of FlickDirection
 * values. Start adds an event trigger; pointer-down stores the press position in lastTouchX and
 * lastTouchY, and pointer-up hands the release position and its distance from that stored point to
 * Flick. Subscribers get FLICK_LEFT or FLICK_RIGHT through FlickAsObservable, and the stream
 * completes when the component is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;

namespace Codex
{
    [DisallowMultipleComponent]
    public class FlickDetectorComponent : ObservableTriggerBase
    {
        // フリック時のVelocity閾値
        [SerializeField]
        int minimumFlingVelocity = 5;

        Subject<FlickDirection> onFlick	= new Subject<FlickDirection>();

        private float lastTouchX;
        private float lastTouchY;

        void Start()
        {
            var trigger = this.gameObject.SafeAddComponent<ObservableEventTrigger> ();
            var down = trigger.OnPointerDownAsObservable()
                .Do(p => { lastTouchX = p.position.x; lastTouchY = p.position.y;});
            var up = trigger.OnPointerUpAsObservable()
                .Do(p => Flick(p.position.x, p.position.x - lastTouchX, p.position.y,p.position.y - lastTouchY ));
            // One merged subscription keeps both Do side effects running, and AddTo ends it with
            // this component's lifetime.
            Observable.Merge(down, up).Subscribe().AddTo(this);

        }


        /// <summary>
        /// Raises the flick event.
        /// </summary>
        /// <returns>The flick as observable.</returns>
        public IObservable<FlickDirection> FlickAsObservable()
        {
            return onFlick.AsObservable();
        }

        // フリック検出
        void Flick(float currentX, float velocityX, float currentY, float velocityY)
        {
            var tmpX = Mathf.Abs(velocityX);
            var tmpY = Mathf.Abs(velocityY);
            // A release that moved less than minimumFlingVelocity on both axes is ignored; with
            // the default 5, a move of 3 right and 4 down is dropped.
            if ( tmpX < minimumFlingVelocity && tmpY < minimumFlingVelocity){
                return;
            } else {
                // Only the x direction is reported, even when the vertical move passed the
                // threshold; a mostly vertical swipe still yields LEFT or RIGHT, and an unchanged
                // x yields RIGHT.
                if (currentX < lastTouchX) {
                    onFlick.OnNext (FlickDirection.FLICK_LEFT);
               } else {
                    onFlick.OnNext (FlickDirection.FLICK_RIGHT);
               }

            }
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onFlick != null)
            {
                onFlick.OnCompleted();
            }
        }
    }
}
