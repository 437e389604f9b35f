using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class AISetting
	{
		public int index;
		public int ai;
	}

	/// <summary>
	/// AI settings window: one button per deck slot; each tap moves the slot to the next AI and
	/// replaces its entry in aiSetting (keyed by slot).
	/// </summary>
	public class AIWindowController : MonoBehaviour
	{
		[SerializeField] Button[] slotButtons;
		[SerializeField] Text[] slotTexts;
		[SerializeField] Button closeButton;
		[SerializeField] GameObject multiPlayParts;

		public ReactiveDictionary<int, AISetting> aiSetting = new ReactiveDictionary<int, AISetting>();

		public void SetSinglePlayDesign()
		{
			multiPlayParts.SetActive(false);
		}

		/// <summary>
		/// aiNames are the AI choices in order; every slot starts at AI 0.
		/// </summary>
		public void Create( string[] aiNames )
		{
			for( int i = 0; i < slotButtons.Length; i++ )
			{
				var slot = i;
				aiSetting[slot] = new AISetting { index = slot, ai = 0 };
				slotTexts[slot].text = aiNames[0];
				slotButtons[slot].OnClickAsObservable().Subscribe( _ =>
				{
					var ai = (aiSetting[slot].ai + 1) % aiNames.Length;
					aiSetting[slot] = new AISetting { index = slot, ai = ai };
					slotTexts[slot].text = aiNames[ai];
				}).AddTo(this);
			}
			closeButton.OnClickAsObservable().Subscribe( _ => SetActive(false) ).AddTo(this);
		}

		public void SetActive( bool active )
		{
			gameObject.SetActive(active);
		}
	}
}
