/*
 * Mesh effect that widens the gaps between characters of the Text on the same GameObject.
 * ModifyMesh reads the generated vertex stream, ModifyVertices shifts each character's six
 * vertices right by a growing offset, and the mesh is rebuilt from the changed list. The offset
 * scales with spacing and font size, and centred or right-aligned lines are pulled back left so
 * their alignment holds. Changing spacing marks the graphic's vertices dirty so the mesh is
 * regenerated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// Adds letter spacing to text. Like word-spacing, but for letters.
    /// </summary>
    /// <remarks>
    /// http://forum.unity3d.com/threads/free-script-ui-text-letter-spacing.276984
    /// </remarks>
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect 
    {
        [SerializeField] private float m_spacing = 0f;

        protected LetterSpacing() { }

        /// <summary>
        /// The spacing in pixels to add after each character.
        /// </summary>
        public float spacing { get { return m_spacing; } set { if (this.m_spacing == value) return; this.m_spacing = value; if (this.graphic != null) this.graphic.SetVerticesDirty(); } }

        public override void ModifyMesh(VertexHelper vh) 
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            // GetUIVertexStream gives a triangle list, six vertices per character quad, which is
            // the layout ModifyVertices indexes by.
            vh.GetUIVertexStream (verts);

            ModifyVertices (verts);

            // Clearing and re-adding the triangle stream replaces the original mesh with the
            // shifted vertices.
            vh.Clear ();
            vh.AddUIVertexTriangleStream (verts);
        }

        public void ModifyVertices(List<UIVertex> verts) 
        {
            if (!IsActive())
                return;

            var text = GetComponent<Text>();
            if(text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }
                
            var textLines = text.text.Split('\n');

            // spacing counts per 100 units of font size: spacing 10 at fontSize 40 gives 4 units
            // per character.
            float letterOffset = this.spacing * text.fontSize / 100f;
            float alignOffset = 0; // left align
            int index = 0;
            switch (text.alignment)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                    alignOffset = 0f;
                    break;
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                    alignOffset = 0.5f;
                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    alignOffset = 1f;
                    break;
            }

           
            // 行ごとに処理。スタッフロールで使われる一行に複数文字の羅列とは前提が異なる
            for (int t = 0; t < textLines.Length; t++)
            {
                var textLine = textLines[t];
                // A line grows by (length - 1) * letterOffset; subtracting that share times
                // alignOffset keeps it anchored, so a centred 5-character line at offset 4 shifts
                // by -8, -4, 0, 4 and 8.
                float alignmentSpacingX = (textLine.Length - 1) * letterOffset * alignOffset;

                for (int i = 0; i < textLine.Length; i++)
                {
                    // index counts characters across all lines, so character 2 owns vertices 12 to
                    // 17.
                    int vindex1 = index * 6;
                    int vindex2 = index * 6 + 1;
                    int vindex3 = index * 6 + 2;
                    int vindex4 = index * 6 + 3;
                    int vindex5 = index * 6 + 4;
                    int vindex6 = index * 6 + 5;
                    // Stops once the text has more characters than quads in the mesh, leaving
                    // later vertices unchanged.
                    if (vindex6 > verts.Count - 1)
                    {
                        return;
                    }

                    var v1 = verts[vindex1];
                    var v2 = verts[vindex2];
                    var v3 = verts[vindex3];
                    var v4 = verts[vindex4];
                    var v5 = verts[vindex5];
                    var v6 = verts[vindex6];

                    // Only x moves, by this character's place in its line minus the alignment
                    // share.
                    var velocity = Vector3.right * (letterOffset * i - alignmentSpacingX);
                    v1.position += velocity;
                    v2.position += velocity;
                    v3.position += velocity;
                    v4.position += velocity;
                    v5.position += velocity;
                    v6.position += velocity;

                    // UIVertex is a struct, so the changed copies must be written back into the
                    // list.
                    verts[vindex1] = v1;
                    verts[vindex2] = v2;
                    verts[vindex3] = v3;
                    verts[vindex4] = v4;
                    verts[vindex5] = v5;
                    verts[vindex6] = v6;

                    index++;
                }

                // One extra slot is skipped after each line, treating the '\n' between lines as
                // owning six vertices.
                index++;
            }
        }
    }
}
