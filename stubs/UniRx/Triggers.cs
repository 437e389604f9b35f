// Stand-in for UniRx.Triggers: components that turn engine messages (OnDestroy, pointer events) into
// streams.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public abstract class ObservableTriggerBase : MonoBehaviour
	{
		bool calledDestroy;

		void OnDestroy()
		{
			if (calledDestroy) return;
			calledDestroy = true;
			RaiseOnCompletedOnDestroy();
		}

		/// <summary>Completes the trigger's streams when its object is destroyed.</summary>
		protected abstract void RaiseOnCompletedOnDestroy();
	}

	/// <summary>Emits once when its object is destroyed and disposes what was added to it.</summary>
	[DisallowMultipleComponent]
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		bool awake, calledDestroy;
		Subject<Unit> onDestroy;
		CompositeDisposable disposablesOnDestroy;

		internal static ObservableDestroyTrigger Of(GameObject gameObject)
		{
			var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger != null) return trigger;
			trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			// The engine sends no OnDestroy to an object that was never active, so watch it instead.
			if (!trigger.awake)
			{
				MainThreadDispatcher.EveryFrame(() =>
				{
					if (trigger.awake) return true;
					if (gameObject != null) return false;
					trigger.OnDestroy();
					return true;
				});
			}
			return trigger;
		}

		void Awake()
		{
			awake = true;
		}

		void OnDestroy()
		{
			if (calledDestroy) return;
			calledDestroy = true;
			if (disposablesOnDestroy != null) disposablesOnDestroy.Dispose();
			if (onDestroy != null)
			{
				onDestroy.OnNext(Unit.Default);
				onDestroy.OnCompleted();
			}
		}

		/// <summary>Already destroyed: emits at once.</summary>
		public IObservable<Unit> OnDestroyAsObservable()
		{
			if (calledDestroy || this == null) return Observable.Return(Unit.Default);
			return onDestroy ?? (onDestroy = new Subject<Unit>());
		}

		public void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (calledDestroy || this == null)
			{
				disposable.Dispose();
				return;
			}
			if (disposablesOnDestroy == null) disposablesOnDestroy = new CompositeDisposable();
			disposablesOnDestroy.Add(disposable);
		}
	}

	/// <summary>Pointer events sent to its object, as streams.</summary>
	[DisallowMultipleComponent]
	public class ObservableEventTrigger : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler
	{
		Subject<PointerEventData> onPointerDown;
		Subject<PointerEventData> onPointerUp;

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			if (onPointerDown != null) onPointerDown.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnPointerDownAsObservable()
		{
			return onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			if (onPointerUp != null) onPointerUp.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnPointerUpAsObservable()
		{
			return onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onPointerDown != null) onPointerDown.OnCompleted();
			if (onPointerUp != null) onPointerUp.OnCompleted();
		}
	}
}
