/*
 * Destroys its own GameObject when a UnityAnimationBase on the same object reports the end of its
 * animation; the subscription ends when the GameObject is destroyed.
 */
using UnityEngine;
using UniRx;

namespace Codex
{
    /// <summary>
    /// アニメーション終了時にオブジェクトを削除するクラス
    /// </summary>
    public class DestroyComponent : MonoBehaviour
    {
        private void Start()
        {
            var anim = GetComponent<UnityAnimationBase>();
            // Without that component this only logs an error and never destroys the object.
            if (anim == null)
            {
                Debug.LogError("anim null");
                return;
            }
            anim.onEndAnimation().Subscribe( _ =>
            {
                DestroyObject();
            }).AddTo(this.gameObject);
        }

        /// <summary>
        /// オブジェクトを削除する
        /// </summary>
        public void DestroyObject()
        {
            Destroy(gameObject);
        }
    }

}
