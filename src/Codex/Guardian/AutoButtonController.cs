using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Auto on/off toggle: each tap flips AutoRP; the on mark follows it.
	/// </summary>
	public class AutoButtonController : MonoBehaviour
	{
		[SerializeField] Button button;
		[SerializeField] GameObject onMark;

		public ReactiveProperty<bool> AutoRP = new ReactiveProperty<bool>(false);

		void Awake()
		{
			button.OnClickAsObservable().Subscribe( _ => AutoRP.Value = !AutoRP.Value ).AddTo(this);
			AutoRP.Subscribe( flag => onMark.SetActive(flag) ).AddTo(this);
		}
	}
}
