using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Codex
{
    /// <summary>
    /// Base for 2D objects that run a coroutine animation driven by a result value.
    /// </summary>
    public abstract class ObjectAnimationBase<T> : Object2D
    {
        /// <summary>
        /// Animation the core.
        /// </summary>
        /// <returns>The core.</returns>
        /// <param name="result">Result.</param>
        protected abstract IEnumerator AnimationCore(T result);

        /// <summary>
        /// Start the animation async.
        /// </summary>
        /// <returns>The animation async.</returns>
        /// <param name="result">Result.</param>
        public IObservable<Unit> StartAnimationAsync(T result)
        {
            // False means the coroutine does not publish a cancellation token; the animation
            // starts on subscription.
            return Observable.FromCoroutine(() => AnimationCore(result), false);
        }

    }
}
