using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// Argument of PersonalChangeDialog: the guardian and the personality it would change to.
	/// </summary>
	public class PersonalChangeDialogInfo
	{
		public PlayerGuardianInfo guardian;
		public Personalitybonus after;

		public PersonalChangeDialogInfo( PlayerGuardianInfo guardian, Personalitybonus after )
		{
			this.guardian = guardian;
			this.after = after;
		}
	}

	/// <summary>
	/// Asks whether to change a guardian's personality; OK gives the new personality's ID.
	/// </summary>
	public class PersonalChangeDialog : ScreenBase
	{
		[SerializeField] Text beforeName;
		[SerializeField] Text afterName;
		[SerializeField] Text afterDetail;
		[SerializeField] Button okButton;
		[SerializeField] Button cancelButton;

		PersonalChangeDialogInfo info;

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable )
		{
			info = (PersonalChangeDialogInfo)Argument;
			beforeName.text = info.guardian.PersonalNameRP.Value;
			afterName.text = info.after.name;
			afterDetail.text = info.after.explain;
			yield break;
		}

		/// <summary>
		/// The back key cancels.
		/// </summary>
		public override void onBackPressed()
		{
			cancelButton.onClick.Invoke();
		}

		/// <summary>
		/// Emits the chosen personality ID once on OK and nothing on cancel; either button closes
		/// the dialog.
		/// </summary>
		public IObservable<int> onClickButton()
		{
			return Observable.Merge( okButton.OnClickAsObservable().Select( _ => info.after.ID ),
					cancelButton.OnClickAsObservable().Select( _ => -1 ) )
				.First()
				.Do( _ => SingletonBase<ScreenManager>.Instance.CloseDialog() )
				.Where( id => id >= 0 );
		}
	}
}
