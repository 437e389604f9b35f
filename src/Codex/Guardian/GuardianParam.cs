/*
 * Fills the six text fields with one PlayerGuardianInfo's values; they are copied when SetData is
 * called and are not bound, so later changes show only after another call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>
	/// The guardian's name, level and base stats on the detail screen.
	/// </summary>
	public class GuardianParam : MonoBehaviour
	{
		[SerializeField] Text nameText;
		[SerializeField] Text levelText;
		[SerializeField] Text hpText;
		[SerializeField] Text attackText;
		[SerializeField] Text defenseText;
		[SerializeField] Text speedText;

		/// <summary>
		/// data and data.sd must not be null; otherwise the name assignment throws before any field
		/// is updated.
		/// </summary>
		public void SetData( PlayerGuardianInfo data )
		{
			nameText.text = data.sd.name;
			levelText.text = data.Level.ToString();
			hpText.text = data.Hp.ToString();
			attackText.text = data.Attack.ToString();
			defenseText.text = data.Defense.ToString();
			speedText.text = data.Speed.ToString();
		}
	}
}
