// Stand-in for Unity's UI: canvases, graphics and controls keep their values; a Text's mesh is one quad per character, passed through its mesh effects.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class RectTransform : Transform
    {
        public Vector2 pivot, anchorMin, anchorMax, sizeDelta, anchoredPosition;
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    public sealed class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
        public float matchWidthOrHeight;
        public float referencePixelsPerUnit;
    }

    public sealed class GraphicRaycaster : Behaviour { }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public abstract class Graphic : UIBehaviour
    {
        bool dirty = true;

        public Color color = Color.white;
        /// <summary>
        /// The mesh of the last rebuild.
        /// </summary>
        public UIVertex[] mesh = new UIVertex[0];

        public void SetAllDirty() { dirty = true; }

        /// <summary>
        /// Rebuilds the mesh if dirty and passes it through the enabled mesh effects in component order.
        /// </summary>
        internal void Rebuild()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.enabled)
                {
                    effect.ModifyMesh(vh);
                }
            }
            mesh = vh.vertices.ToArray();
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public sealed class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public int fontSize = 40;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; SetAllDirty(); } }

        /// <summary>
        /// One quad a character, side by side, centred on the object.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Each character gets a quad 0.6 × fontSize wide and fontSize tall with no font
            // lookup, unlike Unity's Text, which sizes glyphs from its font.
            float width = fontSize * 0.6f, left = -width * m_Text.Length * 0.5f;
            for (int i = 0; i < m_Text.Length; i++)
            {
                float x = left + i * width;
                vh.AddVert(new Vector3(x, 0, 0));
                vh.AddVert(new Vector3(x, fontSize, 0));
                vh.AddVert(new Vector3(x + width, fontSize, 0));
                vh.AddVert(new Vector3(x + width, 0, 0));
            }
        }
    }

    public sealed class Image : Graphic
    {
        /// <summary>
        /// A plain field with no clamping, unlike Unity's Image.fillAmount, which clamps values to
        /// the 0–1 range.
        /// </summary>
        public float fillAmount = 1;
    }

    public sealed class Button : UIBehaviour
    {
        public sealed class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public sealed class InputField : UIBehaviour
    {
        public sealed class SubmitEvent : UnityEvent<string> { }

        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public sealed class VertexHelper
    {
        internal readonly List<UIVertex> vertices = new List<UIVertex>();

        public int currentVertCount { get { return vertices.Count; } }

        public void AddVert(Vector3 position) { vertices.Add(new UIVertex { position = position }); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }
        public void Clear() { vertices.Clear(); }
    }
}
