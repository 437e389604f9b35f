using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Unity.Linq;

namespace Codex
{
    /// <summary>
    /// A screen or dialog opened by ScreenManager, which sets Argument (and setting for screens
    /// opened by key) and then runs Lifecycle.
    /// </summary>
    public class ScreenBase : Object2D
    {
        public object Argument { get; set; }

        /// <summary>Screensetting row of a screen opened by key; null for dialogs.</summary>
        public Datapool.Staticdata.Screensetting setting;

        internal bool isDialog;

        private GameObject objects3d;

        /// <summary>
        /// The request runs to its end first, so the stream handed to BeforeInitializeScreen has
        /// already completed.
        /// </summary>
        internal IEnumerator Lifecycle()
        {
            yield return InitialRequestData();
            yield return BeforeInitializeScreen(Observable.ReturnUnit());
            InitializeScreen();
            ScreenAnimated();
            ViewDidAppear();
        }

        public virtual IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected virtual IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }

        protected virtual void InitializeScreen()
        {
        }

        protected virtual void ScreenAnimated()
        {
        }

        public virtual void ViewDidAppear()
        {
        }

        /// <summary>Automatic step of the screen; screens that have one override this.</summary>
        public virtual void AisingAction()
        {
        }

        /// <summary>
        /// A screen goes back to the one it was pushed over; a dialog leaves closing to its own
        /// handling.
        /// </summary>
        public virtual void onBackPressed()
        {
            if (!isDialog)
            {
                SingletonBase<ScreenManager>.Instance.PopScreen();
            }
        }

        public void TouchEventKill(bool kill)
        {
            canvasGroup.interactable = !kill;
            canvasGroup.blocksRaycasts = !kill;
        }

        public IObservable<GameObject> SetNextScreen(int key, object arg = null)
        {
            return SingletonBase<ScreenManager>.Instance.SetNextScreen(key, arg);
        }

        /// <summary>3D objects go under the screen's "3DObjects" child and die with the screen.</summary>
        public GameObject Add3DObject(GameObject prefab)
        {
            if (objects3d == null)
            {
                objects3d = new GameObject("3DObjects");
                objects3d.transform.SetParent(transform, false);
            }
            return objects3d.Add(prefab);
        }

        public IEnumerable<GameObject> Children3dObject()
        {
            return objects3d == null ? new GameObject[0] : objects3d.Children();
        }
    }
}
