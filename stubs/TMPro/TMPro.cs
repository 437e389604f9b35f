// Stand-in for TextMesh Pro: TextMeshProUGUI as plain state (text, font material, colour from Graphic).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		[SerializeField] Material m_sharedMaterial;

		public string text { get { return m_text; } set { m_text = value ?? ""; SetVerticesDirty(); } }

		public Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
