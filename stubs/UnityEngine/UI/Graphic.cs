// Stand-in for UnityEngine.UI graphics: Graphic builds its mesh in a VertexHelper (one quad for its rect,
// one quad per character for Text) and lets the object's IMeshModifier components (BaseMeshEffect,
// Shadow, Outline, the game's LetterSpacing) change it; no rendering.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Verts.Clear();
			m_Indices.Clear();
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Verts.Count;
			m_Verts.AddRange(verts);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			for (int i = 0; i < verts.Count; i++)
			{
				m_Indices.Add(m_Verts.Count);
				m_Verts.Add(verts[i]);
			}
		}

		// Fills stream with the triangle list: three vertices per triangle, six per quad.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (var i in m_Indices)
				stream.Add(m_Verts[i]);
		}
	}

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		List<UIVertex> m_Mesh;

		public Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }

		public virtual Material material { get { return m_Material; } set { m_Material = value; } }

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		// A mesh that was built once is rebuilt at once, as the canvas would on its next pass.
		public void SetVerticesDirty()
		{
			if (m_Mesh != null)
				Rebuild();
		}

		// Stand-in for the canvas rebuild: fills the mesh, runs each active IMeshModifier of this object
		// on it, and returns it as a triangle list.
		public List<UIVertex> Rebuild()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			foreach (var c in GetComponents<Component>())
			{
				var modifier = c as IMeshModifier;
				var behaviour = c as Behaviour;
				if (modifier != null && (behaviour == null || behaviour.enabled))
					modifier.ModifyMesh(vh);
			}
			m_Mesh = new List<UIVertex>();
			vh.GetUIVertexStream(m_Mesh);
			return m_Mesh;
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax);
		}

		protected void AddQuad(VertexHelper vh, float x0, float y0, float x1, float y1)
		{
			Color32 c = m_Color;
			vh.AddUIVertexQuad(new[] {
				new UIVertex { position = new Vector3(x0, y0, 0f), color = c },
				new UIVertex { position = new Vector3(x0, y1, 0f), color = c },
				new UIVertex { position = new Vector3(x1, y1, 0f), color = c },
				new UIVertex { position = new Vector3(x1, y0, 0f), color = c } });
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }

		public abstract void ModifyMesh(VertexHelper vh);
	}

	// Draws a copy of the mesh in effectColor behind it, moved by effectDistance.
	public class Shadow : BaseMeshEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); } }

		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; if (graphic != null) graphic.SetVerticesDirty(); } }

		protected virtual Vector2[] Offsets()
		{
			return new[] { m_EffectDistance };
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			var result = new List<UIVertex>();
			Color32 c = m_EffectColor;
			foreach (var d in Offsets())
			{
				foreach (var v in verts)
				{
					var copy = v;
					copy.position += new Vector3(d.x, d.y, 0f);
					copy.color = c;
					result.Add(copy);
				}
			}
			result.AddRange(verts);
			vh.Clear();
			vh.AddUIVertexTriangleStream(result);
		}
	}

	// A shadow copy at each of the four diagonal offsets.
	public class Outline : Shadow
	{
		protected override Vector2[] Offsets()
		{
			var d = effectDistance;
			return new[] { new Vector2(d.x, d.y), new Vector2(d.x, -d.y), new Vector2(-d.x, d.y), new Vector2(-d.x, -d.y) };
		}
	}
}
