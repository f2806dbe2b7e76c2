// Stand-in for the Unity engine: Font, CharacterInfo and TextMesh with simple metrics (nothing is drawn).
using System;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>Metrics of a glyph (old Unity API): advance width, quad (vert) and texture coordinates (uv).</summary>
	public struct CharacterInfo
	{
		public int index, size;
		public FontStyle style;
		public float width;
		public Rect uv, vert;
		public bool flipped;
	}

	/// <summary>Every glyph is Advance * size wide and size high; lines are LineHeight * size apart.</summary>
	public class Font : Object
	{
		public const float Advance = 0.55f, LineHeight = 1.15f;
		public delegate void FontTextureRebuildCallback();
		public FontTextureRebuildCallback textureRebuildCallback;
		public Material material = new Material(Shader.Find("GUI/Text Shader")) { mainTexture = new Texture2D(256, 256) };
		public int fontSize = 16;
		public int lineHeight { get { return (int)(fontSize * LineHeight); } }
		public Font() { }
		public Font(string name) { this.name = name; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			if (size == 0) size = fontSize;
			float w = Advance * size, u = (ch % 16) / 16f, v = (ch / 16 % 16) / 16f;
			info = new CharacterInfo { index = ch, size = size, style = style, width = w, uv = new Rect(u, v, 1 / 16f, 1 / 16f), vert = new Rect(0, 0.8f * size, w, -size) };
			return true;
		}
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		public void RequestCharactersInTexture(string characters, int size) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f, lineSpacing = 1f, offsetZ;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Color color = Color.white;
		public bool richText = true;
		public int tabSize = 4;

		internal override void Added() { if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>(); }

		/// <summary>World bounds from the text (a glyph of font size N is N/10 world units high, as in Unity): widest line (rich-text tags skipped) by the number of lines, scaled by the transform, placed by the anchor.</summary>
		internal Bounds Bounds()
		{
			float size = 0.1f * (fontSize != 0 ? fontSize : font != null ? font.fontSize : 13);
			int lines = 1, n = 0, widest = 0;
			bool tag = false;
			foreach (char c in text ?? "")
			{
				if (c == '\n') { lines++; n = 0; continue; }
				if (richText && c == '<') tag = true;
				if (!tag) widest = Math.Max(widest, ++n);
				if (c == '>') tag = false;
			}
			Vector3 s = transform.lossyScale, p = transform.position;
			float w = widest * Font.Advance * size * characterSize * Math.Abs(s.x);
			float h = widest == 0 ? 0 : ((lines - 1) * Font.LineHeight * lineSpacing + 1) * size * characterSize * Math.Abs(s.y);
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Bounds(new Vector3(p.x + w * (0.5f - col * 0.5f), p.y + h * (row * 0.5f - 0.5f), p.z), new Vector3(w, h, 0));
		}
	}
}
