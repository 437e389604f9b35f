// Stand-in for the UnityEngine.UI widgets as plain state: Image, RawImage, Text, Selectable, Button,
// Slider, Dropdown. Button.onClick.Invoke() is how a host presses a button.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetVerticesDirty(); } }

		public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }

		// Sizes the rect to the sprite's own pixel size.
		public void SetNativeSize()
		{
			if (m_Sprite == null)
				return;
			var r = m_Sprite.rect;
			rectTransform.sizeDelta = new Vector2(r.width, r.height);
		}

		// A filled image covers fillAmount of its width from the left.
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			float fill = m_Type == Type.Filled ? m_FillAmount : 1f;
			AddQuad(vh, r.xMin, r.yMin, r.xMin + r.width * fill, r.yMax);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }

		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }

		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }

		// One quad per character, fontSize/2 wide and fontSize high, each line placed in the rect by the
		// alignment; a '\n' keeps a zero-width quad of its own at the end of its line.
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			var lines = m_Text.Split('\n');
			float w = m_FontSize * 0.5f, h = m_FontSize;
			int anchor = (int)m_Alignment;
			float ax = (anchor % 3) * 0.5f, ay = (anchor / 3) * 0.5f;
			float top = r.yMax - (r.height - lines.Length * h) * ay;
			for (int l = 0; l < lines.Length; l++)
			{
				float x = r.xMin + (r.width - lines[l].Length * w) * ax, y = top - (l + 1) * h;
				for (int i = 0; i < lines[l].Length; i++, x += w)
					AddQuad(vh, x, y, x + w, y + h);
				if (l < lines.Length - 1)
					AddQuad(vh, x, y, x, y + h);
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// The target graphic, or the Image on the same object when none is set.
		public Image image
		{
			get { return m_TargetGraphic != null ? m_TargetGraphic as Image : GetComponent<Image>(); }
			set { m_TargetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Slider : Selectable
	{
		[SerializeField] float m_MinValue = 0f;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;

			public OptionData(string text) { this.text = text; }
		}

		public class DropdownEvent : UnityEvent<int> { }

		List<OptionData> m_Options = new List<OptionData>();
		DropdownEvent m_OnValueChanged = new DropdownEvent();
		int m_Value;

		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Clamped to the option indices; a change is reported to onValueChanged.
		public int value
		{
			get { return m_Value; }
			set
			{
				value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
				if (value == m_Value)
					return;
				m_Value = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
		}

		public void AddOptions(List<string> options)
		{
			foreach (var option in options)
				m_Options.Add(new OptionData(option));
		}
	}
}
