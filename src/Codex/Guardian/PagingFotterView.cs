using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using System.Linq;

namespace Codex
{
	/// <summary>
	/// Page footer: the page count text and one dot per page (extra dots hidden).
	/// </summary>
	public class PagingFotterView : MonoBehaviour
	{
		[SerializeField] Text maxPageText;
		[SerializeField] GameObject dotLayer;

		public void SetMaxPage( int max )
		{
			maxPageText.text = max.ToString();
			foreach( var dot in dotLayer.Children().Select( (go, i) => new { go, i } ) )
			{
				dot.go.SetActive( dot.i < max );
			}
		}
	}
}
