// Stand-in for the Unity engine (UnityEngine.UI graphics: Graphic, MaskableGraphic, VertexHelper,
// Image, RawImage, Text, GraphicRaycaster; UnityEngine.Canvas, FontStyle): the components keep
// the colours, sprites and text they are given. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    /// <summary>The root of a UI tree; holds nothing here.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>The mesh a graphic builds; kept, never drawn.</summary>
    public class VertexHelper
    {
        private readonly List<Vector3> positions = new List<Vector3>();

        internal void AddVert(Vector3 position) { positions.Add(position); }
        public void Clear() { positions.Clear(); }
    }

    /// <summary>The base of every drawn UI element: a colour on a RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color colorValue = Color.white;

        public virtual Color color { get { return colorValue; } set { colorValue = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Fills the mesh with the rectangle's four corners, as Unity does for a plain graphic.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            RectTransform rt = rectTransform;
            Rect r = rt == null ? Rect.zero : rt.rect;
            vh.AddVert(new Vector3(r.xMin, r.yMin));
            vh.AddVert(new Vector3(r.xMin, r.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMin));
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        private Sprite spriteValue;
        private Type typeValue = Type.Simple;
        private float fillAmountValue = 1f;
        private bool fillCenterValue = true;

        public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
        public Type type { get { return typeValue; } set { typeValue = value; } }
        /// <summary>The filled part, kept within 0 to 1.</summary>
        public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Mathf.Clamp01(value); } }
        public bool fillCenter { get { return fillCenterValue; } set { fillCenterValue = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        private Rect uvRectValue = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect { get { return uvRectValue; } set { uvRectValue = value; } }
    }

    public class Text : MaskableGraphic
    {
        private string textValue = "";
        private int fontSizeValue = 14;
        private FontStyle fontStyleValue = FontStyle.Normal;

        /// <summary>The text shown; null is kept as "".</summary>
        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
        public int fontSize { get { return fontSizeValue; } set { fontSizeValue = value; } }
        public FontStyle fontStyle { get { return fontStyleValue; } set { fontStyleValue = value; } }

        /// <summary>The height the text needs: one font size per line (lines are not wrapped here).</summary>
        public float preferredHeight
        {
            get { return textValue.Length == 0 ? 0f : textValue.Split('\n').Length * (float)fontSizeValue; }
        }
    }

    /// <summary>Lets a canvas take pointer events; the host or tests deliver them here.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
