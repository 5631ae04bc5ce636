// Part of a plain stand-in for the Unity engine: immediate GUI (GUI, GUILayout, GUIStyle, GUISkin), GUIText and GUITexture.
// Text metrics of the stand-in's one font: size 14 when none is set, characters half the size wide, lines 1.2 sizes high.
// What is drawn goes to the frame's list (EngineHost.Drawn), in GUI coordinates (origin top left).
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's nine text anchors exist in this stub.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter }
    public enum FontStyle { Normal, Bold }
    public enum ScaleMode { StretchToFill }

    public sealed class Font : Object { }

    public class GUIContent
    {
        internal string text;
        public GUIContent(string text) { this.text = text; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public sealed class GUIStyle
    {
        internal bool wordWrap;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            fixedWidth = other.fixedWidth; wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float fixedWidth { get; set; }
        public GUIStyleState normal { get; private set; } = new GUIStyleState();
        public float lineHeight { get { return LineHeight(fontSize); } }

        internal static float Em(int fontSize) { return fontSize > 0 ? fontSize : 14f; }
        internal static float LineHeight(int fontSize) { return Em(fontSize) * 1.2f; }
        internal static Vector2 Measure(string text, int fontSize)
        {
            var lines = (text ?? "").Split('\n');
            return new Vector2(lines.Max(l => l.Length) * Em(fontSize) * 0.5f, lines.Length * LineHeight(fontSize));
        }
        public Vector2 CalcSize(GUIContent content)
        {
            var s = Measure(content.text, fontSize);
            return new Vector2(fixedWidth > 0 ? fixedWidth : s.x, s.y);
        }
        // Word wrap (when the style wraps) at the given width.
        public float CalcHeight(GUIContent content, float width)
        {
            if (!wordWrap) return CalcSize(content).y;
            int perLine = Math.Max(1, (int)(width / (Em(fontSize) * 0.5f))), lines = 0;
            foreach (var line in (content.text ?? "").Split('\n'))
            {
                int used = 0; lines++;
                foreach (var word in line.Split(' '))
                {
                    int need = used == 0 ? word.Length : used + 1 + word.Length;
                    if (need > perLine && used > 0) { lines++; used = word.Length; } else used = need;
                }
            }
            return lines * lineHeight;
        }
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            maxWidth = CalcSize(content).x;
            minWidth = wordWrap ? (content.text ?? "").Split(' ', '\n').Max(w => w.Length) * Em(fontSize) * 0.5f : maxWidth;
        }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; } = new GUIStyle { wordWrap = true };
    }

    public static class GUI
    {
        internal static readonly GUIStyle defaultLabel = new GUIStyle { wordWrap = true };
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        internal static float layoutY;
        internal static void BeginScript() { depth = 0; layoutY = 0; }
        internal static void Reset() { BeginScript(); color = Color.white; }

        /// <summary>
        /// Only the style's text color reaches the drawn item. Its font, size, alignment and
        /// wrapping are ignored here, while Unity renders the text with them.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { EngineHost.Draw("Label", text, null, position, Color.Multiply(style.normal.textColor, color)); }
        public static void DrawTexture(Rect position, Texture image) { EngineHost.Draw("Texture", null, image, position, color); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
        /// <summary>
        /// The texCoords argument is ignored, so the whole texture fills the rectangle, whereas
        /// Unity draws only the part of the texture those coordinates select.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { EngineHost.Draw("Texture", null, image, position, color); }
    }

    // Labels stacked from the top left of the screen, one under the other, in each script's OnGUI.
    public static class GUILayout
    {
        public static void Label(string text)
        {
            var size = GUIStyle.Measure(text, 0);
            GUI.Label(new Rect(0, GUI.layoutY, size.x, size.y), text, GUI.defaultLabel);
            GUI.layoutY += size.y;
        }
    }

    public static class GUILayoutUtility
    {
        /// <summary>
        /// The rectangle is always at 0,0 and takes no room in the layout, unlike Unity, which
        /// places it in the current layout group.
        /// </summary>
        public static Rect GetRect(GUIContent content, GUIStyle style) { var s = style.CalcSize(content); return new Rect(0, 0, s.x, s.y); }
    }

    // GUIText and GUITexture are placed by their transform's position in viewport coordinates (0..1); z orders them.
    // Their screen rectangles are in pixels from the bottom left, as Unity's; drawn items are in GUI coordinates.
    public abstract class GUIElement : Behaviour
    {
        internal abstract DrawnItem Draw();
        internal static Rect ToGui(Rect r) { return new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height); }
    }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Vector2 pixelOffset { get; set; }

        public Rect GetScreenRect()
        {
            var size = GUIStyle.Measure(text, fontSize);
            var p = transform.position;
            // anchored at its upper left corner
            return new Rect(p.x * Screen.width + pixelOffset.x, p.y * Screen.height + pixelOffset.y - size.y, size.x, size.y);
        }
        internal override DrawnItem Draw()
        {
            return string.IsNullOrEmpty(text) ? null : new DrawnItem { Kind = "GUIText", Text = text, Rect = ToGui(GetScreenRect()), Color = Color.white };
        }
    }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }

        Rect GetScreenRect()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            var i = pixelInset;
            return new Rect(p.x * Screen.width - s.x * Screen.width / 2f + i.x, p.y * Screen.height - s.y * Screen.height / 2f + i.y,
                s.x * Screen.width + i.width, s.y * Screen.height + i.height);
        }
        internal override DrawnItem Draw()
        {
            return texture == null ? null : new DrawnItem { Kind = "GUITexture", Texture = texture, Rect = ToGui(GetScreenRect()), Color = color };
        }
    }
}
