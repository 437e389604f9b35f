/*
 * Sizes the dialog's RectTransform from the windowSize set on the component. SetDialogWindowSize
 * maps each listed DialogWindowSize to a fixed width and height and stores the same value back, so
 * calling it again keeps the same size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using DialogCommonSetFunction = System.Func<System.Action<Codex.DialogButton>, UnityEngine.GameObject>;
using CodexPart;

namespace Codex
{
	[RequireComponent( typeof( Image ) )]
	public class DialogCommon : MonoBehaviour
	{
		/// <summary>
		/// Set in the inspector or by code before SetDialogWindowSize, which reads it to pick the
		/// size.
		/// </summary>
		public DialogWindowSize windowSize;

		private void SetDialogWindowMiddle()
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			// Middle: 680 wide, 420 high.
			rect.sizeDelta = new Vector2( 680.0f, 420.0f );
			windowSize = DialogWindowSize.DIALOG_MIDDLE;
		}

		private void SetDialogWindowSmall()
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			// Small keeps the middle width at 680 but is 326 high.
			rect.sizeDelta = new Vector2( 680.0f, 326.0f );
			windowSize = DialogWindowSize.DIALOG_SMALL;
		}

		private void SetDialogWindowSmallNew()
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			// Stores DIALOG_SMALL_NEW like the other sizes store their own, so applying the size
			// again keeps 688 by 324.
			rect.sizeDelta = new Vector2( 688.0f, 324.0f );
			windowSize = DialogWindowSize.DIALOG_SMALL_NEW;
		}
		
		private void SetDialogWindowH548()
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			// 598 wide by 548 high, named after its height.
			rect.sizeDelta = new Vector2( 598.0f, 548.0f );
			windowSize = DialogWindowSize.DIALOG_H548;
		}
		private void SetDialogWindowMainte()
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			// Largest window: 1000 by 600.
			rect.sizeDelta = new Vector2( 1000.0f, 600.0f );
			windowSize = DialogWindowSize.DIALOG_MAINTE;
		}

		public void SetDialogWindowSize()
		{
			switch ( windowSize )
			{
				case DialogWindowSize.DIALOG_MIDDLE:
					SetDialogWindowMiddle();
					break;
				case DialogWindowSize.DIALOG_SMALL:
					SetDialogWindowSmall();
					break;
				case DialogWindowSize.DIALOG_SMALL_NEW:
					SetDialogWindowSmallNew();
					break;
				case DialogWindowSize.DIALOG_H548:
					SetDialogWindowH548();
					break;
				case DialogWindowSize.DIALOG_MAINTE:
					SetDialogWindowMainte();
					break;
				// Any value not listed leaves the RectTransform untouched.
				default:
					break;
			}
		}
	}
}
