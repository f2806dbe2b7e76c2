// Stand-in for the Futile 2D framework: atlases and elements read from plain size lists, fonts with fixed metrics, and labels.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class FAtlas
{
	public string name;
}

/// <summary>A named image of an atlas; sizes are in points, the uvs cover a blank placeholder.</summary>
public class FAtlasElement
{
	public string name;
	public FAtlas atlas;
	public Rect sourceRect, uvRect = new Rect(0, 0, 1, 1);
	public Vector2 sourceSize;
	public Vector2 uvTopLeft = new Vector2(0, 1), uvTopRight = new Vector2(1, 1), uvBottomRight = new Vector2(1, 0), uvBottomLeft = new Vector2(0, 0);

	public FAtlasElement(string name, FAtlas atlas, float width, float height)
	{
		this.name = name;
		this.atlas = atlas;
		sourceSize = new Vector2(width, height);
		sourceRect = new Rect(0, 0, width, height);
	}
}

/// <summary>Atlas data: Resources text file, one element per line "WIDTH HEIGHT NAME" (# comments); fonts: "lineHeight N" and "advance N".</summary>
public class FAtlasManager
{
	readonly Dictionary<string, FAtlasElement> _elements = new Dictionary<string, FAtlasElement>();
	readonly Dictionary<string, FFont> _fonts = new Dictionary<string, FFont>();

	public FAtlasManager()
	{
		AddElement(new FAtlasElement("Futile_White", new FAtlas { name = "Futile" }, 16, 16));
	}

	void AddElement(FAtlasElement element) { _elements[element.name] = element; }

	static string[] ReadLines(string path)
	{
		TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if (asset == null) throw new FutileException("Couldn't find the atlas data " + path);
		return asset.text.Split('\n');
	}

	public FAtlas LoadAtlas(string atlasPath)
	{
		FAtlas atlas = new FAtlas { name = atlasPath };
		foreach (string raw in ReadLines(atlasPath))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 3) throw new FutileException("Bad atlas line in " + atlasPath + ": " + line);
			AddElement(new FAtlasElement(parts[2].Trim(), atlas, float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture)));
		}
		return atlas;
	}

	public FAtlas LoadAtlasFromTexture(string name, Texture texture)
	{
		FAtlas atlas = new FAtlas { name = name };
		AddElement(new FAtlasElement(name, atlas, texture == null ? 0 : texture.width, texture == null ? 0 : texture.height));
		return atlas;
	}

	/// <summary>
	/// offsetX, offsetY and textParams are ignored in this stub, unlike Futile, which applies them
	/// when laying out glyphs.
	/// </summary>
	public void LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY, FTextParams textParams)
	{
		FFont font = new FFont(name, GetElementWithName(elementName));
		foreach (string raw in ReadLines(configPath))
		{
			string[] parts = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2) continue;
			float value = float.Parse(parts[1], CultureInfo.InvariantCulture);
			if (parts[0] == "lineHeight") font.lineHeight = value;
			else if (parts[0] == "advance") font.advance = value;
		}
		_fonts[name] = font;
	}

	public FAtlasElement GetElementWithName(string elementName)
	{
		FAtlasElement element;
		if (elementName != null && _elements.TryGetValue(elementName, out element)) return element;
		throw new FutileException("Couldn't find element named '" + elementName + "'");
	}

	public FFont GetFontWithName(string fontName)
	{
		FFont font;
		if (fontName != null && _fonts.TryGetValue(fontName, out font)) return font;
		throw new FutileException("Couldn't find font named '" + fontName + "'");
	}
}

public class FTextParams
{
	public float kerningOffset, lineHeightOffset;
	public float scaledKerningOffset { get { return kerningOffset; } }
	public float scaledLineHeightOffset { get { return lineHeightOffset; } }
}

public class FLetterQuad
{
	/// <summary>The glyph record a font fills in (its class lives with the fonts that use it).</summary>
	public dynamic charInfo;
	public Rect rect;
}

public class FLetterQuadLine
{
	public Rect bounds;
	public int letterCount;
	public FLetterQuad[] quads;
}

/// <summary>A font whose glyphs are all `advance` points wide on lines `lineHeight` points high.</summary>
public class FFont
{
	protected string _name;
	protected FAtlasElement _element;
	protected FTextParams _textParams = new FTextParams();
	public float lineHeight = 10, advance = 10;

	public FFont(string name, FAtlasElement element)
	{
		_name = name;
		_element = element;
	}

	public FAtlasElement element { get { return _element; } }

	public FAtlasElement GetElementForChar(char letter) { return char.IsControl(letter) ? null : _element; }

	/// <summary>Lines split at '\n'; line i spans y from -(i+1)*lineHeight to -i*lineHeight, glyphs from x 0.</summary>
	internal FLetterQuadLine[] LayOut(string text, FTextParams textParams)
	{
		string[] lines = (text ?? "").Split('\n');
		float lh = lineHeight + textParams.lineHeightOffset, step = advance + textParams.kerningOffset;
		FLetterQuadLine[] result = new FLetterQuadLine[lines.Length];
		for (int i = 0; i < lines.Length; i++)
		{
			int n = lines[i].Length;
			FLetterQuadLine line = result[i] = new FLetterQuadLine { letterCount = n, quads = new FLetterQuad[n] };
			for (int j = 0; j < n; j++) line.quads[j] = new FLetterQuad { rect = new Rect(j * step, -(i + 1) * lh, advance, lh) };
			line.bounds = new Rect(0, -(i + 1) * lh, n == 0 ? 0 : Math.Max(0, (n - 1) * step + advance), lh);
		}
		return result;
	}
}

public class FLabel : FFacetNode
{
	protected FFont _font;
	protected string _fontName, _text;
	protected FTextParams _textParams;
	protected FLetterQuadLine[] _letterQuadLines = new FLetterQuadLine[0];
	protected Color _color = Color.white, _alphaColor = Color.white;
	protected float _anchorX = 0.5f, _anchorY = 0.5f;
	protected bool _doesTextNeedUpdate;
	protected Rect _textRect;

	protected FLabel() { }
	public FLabel(string fontName, string text) : this(fontName, text, new FTextParams()) { }
	public FLabel(string fontName, string text, FTextParams textParams)
	{
		_fontName = fontName;
		_text = text ?? "";
		_textParams = textParams;
		_font = Futile.atlasManager.GetFontWithName(fontName);
		Init(FFacetType.Quad, _font.element, 0);
		CreateTextQuads();
	}

	public virtual void CreateTextQuads()
	{
		_doesTextNeedUpdate = false;
		_letterQuadLines = _font.LayOut(_text, _textParams);
		_numberOfFacetsNeeded = 0;
		foreach (FLetterQuadLine line in _letterQuadLines) _numberOfFacetsNeeded += line.quads.Length;
		if (_isOnStage) _stage.HandleFacetsChanged();
		UpdateLocalPosition();
	}

	/// <summary>textRect: the union of the lines, placed so that the anchor point is at the label's origin.</summary>
	public virtual void UpdateLocalPosition()
	{
		float minY = 0, maxY = 0, width = 0;
		bool any = false;
		foreach (FLetterQuadLine line in _letterQuadLines)
		{
			if (line == null) continue;
			minY = any ? Math.Min(minY, line.bounds.yMin) : line.bounds.yMin;
			maxY = any ? Math.Max(maxY, line.bounds.yMax) : line.bounds.yMax;
			if (line.letterCount > 0) width = Math.Max(width, line.bounds.width);
			any = true;
		}
		float height = maxY - minY;
		_textRect = new Rect(-_anchorX * width, -_anchorY * height, width, height);
		_isMeshDirty = true;
	}

	public virtual string text
	{
		get { return _text; }
		set { if (_text != value) { _text = value ?? ""; CreateTextQuads(); } }
	}

	public Rect textRect { get { return _textRect; } }
	public virtual Color color { get { return _color; } set { _color = value; _isAlphaDirty = true; } }

	public override void UpdateDepthMatrixAlpha(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		base.UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		_alphaColor = _color;
		_alphaColor.a = _color.a * _concatenatedAlpha;
	}
}
