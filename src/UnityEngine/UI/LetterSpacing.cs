/*
 * Mesh effect that changes the gap between characters of the Text on the same object. ModifyMesh
 * copies the vertex triangle stream, ModifyVertices shifts every glyph right by spacing percent of
 * the font size times its index in its line, minus a per-line offset chosen by horizontal
 * alignment, and the helper is refilled from the result. Changing spacing marks the vertices dirty
 * so the effect runs again.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField]  //spasing of letters as a percentage of the font size
        float m_spacing = 0f;

        protected LetterSpacing() { }

        public float spacing
        {
            get { return m_spacing; }
            // Skipping equal values avoids a needless mesh rebuild.
            set { if (m_spacing == value) return;
                    m_spacing = value;
                    if (graphic != null) graphic.SetVerticesDirty();
            }
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            // When disabled, the stream is left untouched.
            if (!IsActive())
                return;

            Text text = GetComponent<Text>();
            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            string[] lines = text.text.Split('\n');
            Vector3 pos;
            // For example, spacing 10 with fontSize 20 gives 2 units per letter.
            float letterOffset = (spacing * text.fontSize) / 100f;
            float alignmentFactor = 0;
            int glyphIndex = 0;

            // All nine anchors are handled: left keeps the first glyph fixed, right the last,
            // center the middle.
            switch (text.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0f;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1f;
                    break;
            }

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                // For a centered 5-character line with letterOffset 2 this is 4*2*0.5 = 4, so the
                // glyph shifts are -4, -2, 0, 2, 4 and the line stays centred.
                float lineOffset = ((line.Length - 1) * letterOffset) * alignmentFactor;

                for (int j = 0; j < line.Length; j++)
                {
                    // The triangle stream holds six vertices per glyph, two triangles, so all six
                    // are moved together to keep the quad intact.
                    int index = (glyphIndex * 6);                             //glyphIndex * vertsInQuad

                    int bottomLeftIndex = index;
                    int topLeftIndex = index + 1;
                    int topRightIndex = index + 2;
                    int bottomRightIndex = index + 3;

                    int prevMeshBottomLeft = index + 4;
                    int prevMeshTopLeft = index + 5;

                    // Stops when the stream has fewer quads than the characters counted from the
                    // string.
                    if (bottomRightIndex > verts.Count - 1)
                        return;

                    // UIVertex is a struct, so these are copies that must be written back below.
                    UIVertex bottomLeft = verts[bottomLeftIndex];
                    UIVertex topLeft = verts[topLeftIndex];
                    UIVertex topRight = verts[topRightIndex];
                    UIVertex bottomRight = verts[bottomRightIndex];
                    UIVertex prevMeshBottomLeftV = verts[prevMeshBottomLeft];
                    UIVertex prevMeshTopLeftV = verts[prevMeshTopLeft];

                    pos = Vector3.right * ((letterOffset * j) - lineOffset);
                    bottomLeft.position += pos;
                    topLeft.position += pos;
                    topRight.position += pos;
                    bottomRight.position += pos;
                    prevMeshBottomLeftV.position += pos;
                    prevMeshTopLeftV.position += pos;

                    verts[bottomLeftIndex] = bottomLeft;
                    verts[topLeftIndex] = topLeft;
                    verts[topRightIndex] = topRight;
                    verts[bottomRightIndex] = bottomRight;
                    verts[prevMeshBottomLeft] = prevMeshBottomLeftV;
                    verts[prevMeshTopLeft] = prevMeshTopLeftV;

                    glyphIndex++;
                }

                glyphIndex++; //for the missing carriage return in the mesh that we never use anyway

            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ModifyVertices(verts);
            // Clearing first makes the modified stream replace the mesh rather than add to it.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
