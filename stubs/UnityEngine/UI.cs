// Stand-in for Unity's UI module (Text, Image, Button and the mesh that effects modify). Unity is
// not rebuilt: a Text's mesh is one quad a character, fontSize wide, kept readable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> output)
        {
            output.Clear();
            output.AddRange(stream);
        }

        public void Clear() { stream.Clear(); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { stream.AddRange(verts); }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        List<UIVertex> mesh = new List<UIVertex>();

        /// <summary>The triangle stream of the last rebuild, after the mesh effects.</summary>
        public List<UIVertex> vertices { get { return mesh; } }

        /// <summary>Rebuilds the mesh at once and lets each active mesh effect on the object modify it.</summary>
        public void SetVerticesDirty()
        {
            VertexHelper vh = new VertexHelper();
            List<UIVertex> verts = new List<UIVertex>();
            PopulateMesh(verts);
            vh.AddUIVertexTriangleStream(verts);
            foreach (BaseMeshEffect effect in gameObject.components.FindAll(c => c is BaseMeshEffect))
                if (effect.IsActive()) effect.ModifyMesh(vh);
            mesh = new List<UIVertex>();
            vh.GetUIVertexStream(mesh);
        }

        protected virtual void PopulateMesh(List<UIVertex> verts) { }
    }

    public class Text : Graphic
    {
        string content = "";
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;

        public string text
        {
            get { return content; }
            set
            {
                if (content == value) return;
                content = value ?? "";
                SetVerticesDirty();
            }
        }

        // One quad a character, '\n' too: bottom-left, top-left, top-right, top-right,
        // bottom-right, bottom-left.
        protected override void PopulateMesh(List<UIVertex> verts)
        {
            int column = 0, line = 0;
            foreach (char c in content)
            {
                float x = column * fontSize, y = -line * fontSize;
                foreach (Vector2 corner in new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) })
                    verts.Add(new UIVertex { position = new Vector3(x + corner.x * fontSize, y + corner.y * fontSize, 0) });
                column++;
                if (c == '\n') { column = 0; line++; }
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) { listeners.Add(call); }
            public void Invoke() { foreach (Action call in listeners.ToArray()) call(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
