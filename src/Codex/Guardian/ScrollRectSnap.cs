using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Page snapping for a horizontal scroll view: a drag past a tenth of a page turns one page;
	/// content slides to the page in hIndex, or jumps there once forcePositionUpdate is set.
	/// </summary>
	public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		[SerializeField] RectTransform content;

		public ReactiveProperty<int> hIndex = new ReactiveProperty<int>(0);
		public int horizontalPages = 1;
		public int verticalPages = 1;
		public bool forcePositionUpdate;

		Vector2 dragStart;

		float PageWidth { get { return ((RectTransform)transform).sizeDelta.x; } }

		public void InitPageNum( int horizontal, int vertical )
		{
			horizontalPages = horizontal;
			verticalPages = vertical;
			hIndex.Value = Mathf.Clamp( hIndex.Value, 0, horizontal - 1 );
		}

		public void OnBeginDrag( PointerEventData eventData )
		{
			dragStart = eventData.position;
		}

		public void OnEndDrag( PointerEventData eventData )
		{
			var dx = eventData.position.x - dragStart.x;
			if( Mathf.Abs(dx) > PageWidth * 0.1f )
			{
				hIndex.Value = Mathf.Clamp( hIndex.Value + (dx < 0 ? 1 : -1), 0, horizontalPages - 1 );
			}
		}

		void LateUpdate()
		{
			var pos = content.anchoredPosition;
			var x = -hIndex.Value * PageWidth;
			content.anchoredPosition = new Vector2( forcePositionUpdate ? x : Mathf.Lerp(pos.x, x, Mathf.Min(1f, Time.deltaTime * 10f)), pos.y );
			forcePositionUpdate = false;
		}
	}
}
