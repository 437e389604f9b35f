// Stand-in for UnityEngine.UI layout and canvas settings as plain state: HorizontalLayoutGroup
// (spacing, padding), RectOffset, CanvasScaler.referenceResolution.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
	}
}

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		RectOffset m_Padding = new RectOffset();

		/// <summary>
		/// Setting padding here only stores the object; Unity's LayoutGroup also marks its layout
		/// for rebuild and positions the children, while this stub lays nothing out.
		/// </summary>
		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] float m_Spacing;

		/// <summary>
		/// Spacing likewise only stores the value, where Unity's setter marks the layout dirty.
		/// </summary>
		public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
	}
}
