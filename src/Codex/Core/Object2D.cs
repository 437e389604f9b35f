using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    /// <summary>
    /// Base of the game's 2D objects: cached rect, image and canvas group, and a sprite user that
    /// tells SpriteLoader when it is destroyed so its sheets are freed.
    /// </summary>
    public class Object2D : MonoBehaviour, ISpriteUser
    {
        private RectTransform _rect;
        private Image _image;
        private CanvasGroup _canvasGroup;
        private Subject<ISpriteUser> onDestroySpriteUser = new Subject<ISpriteUser>();

        public RectTransform rect
        {
            get { if (_rect == null) _rect = GetComponent<RectTransform>(); return _rect; }
        }

        public Image image
        {
            get { if (_image == null) _image = GetComponent<Image>(); return _image; }
        }

        // Added on first use when the object has none, so fades always have a group to work on.
        public CanvasGroup canvasGroup
        {
            get
            {
                if (_canvasGroup == null) _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null) _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                return _canvasGroup;
            }
        }

        protected virtual void Awake()
        {
        }

        protected virtual IEnumerator Start()
        {
            yield break;
        }

        protected virtual void OnDestroy()
        {
            onDestroySpriteUser.OnNext(this);
            onDestroySpriteUser.OnCompleted();
        }

        public IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable()
        {
            return onDestroySpriteUser.AsObservable();
        }
    }
}
