// Stand-in for the Futile 2D framework: facet nodes, their render layer (plain arrays, nothing is drawn), shaders and sprites.
using System;
using UnityEngine;

public enum FFacetType { Quad, Triangle }

public class FShader
{
	public static FShader Basic = new FShader("Basic", Shader.Find("Futile/Basic"));
	public static FShader Additive = new FShader("Additive", Shader.Find("Futile/Additive"));
	public static FShader AdditiveColor = new FShader("AdditiveColor", Shader.Find("Futile/AdditiveColor"));
	public static FShader SolidColored = new FShader("SolidColored", Shader.Find("Futile/SolidColored"));
	public string name;
	public Shader shader;
	public FShader(string name, Shader shader) { this.name = name; this.shader = shader; }
}

/// <summary>Vertex, uv and colour arrays the facet nodes fill; sized on request, never drawn.</summary>
public class FFacetRenderLayer
{
	public Vector3[] vertices = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];
	public Color[] colors = new Color[0];
	internal void Ensure(int count)
	{
		if (vertices.Length >= count) return;
		Array.Resize(ref vertices, count);
		Array.Resize(ref uvs, count);
		Array.Resize(ref colors, count);
	}
	public void HandleVertsChange() { }
}

public class FFacetNode : FNode
{
	protected FAtlas _atlas;
	protected FAtlasElement _element;
	protected FFacetType _facetType;
	protected FShader _shader = FShader.Basic;
	protected int _firstFacetIndex = -1, _numberOfFacetsNeeded;
	protected float _meshZ;
	protected bool _isMeshDirty;
	/// <summary>
	/// Each node owns its layer here. In Futile, nodes on a stage that share an atlas and shader
	/// share one render layer from the stage's renderer and get facet indices inside it.
	/// </summary>
	readonly FFacetRenderLayer _layer = new FFacetRenderLayer();

	/// <summary>This node's own layer, with room for all its facets from _firstFacetIndex (0).</summary>
	protected FFacetRenderLayer _renderLayer
	{
		get { _layer.Ensure(_numberOfFacetsNeeded * (_facetType == FFacetType.Quad ? 4 : 3)); return _layer; }
	}

	protected void Init(FFacetType facetType, FAtlas atlas, int numberOfFacetsNeeded)
	{
		_facetType = facetType;
		_atlas = atlas;
		_numberOfFacetsNeeded = numberOfFacetsNeeded;
		_isMeshDirty = true;
	}

	protected void Init(FFacetType facetType, FAtlasElement element, int numberOfFacetsNeeded)
	{
		_element = element;
		Init(facetType, element.atlas, numberOfFacetsNeeded);
	}

	public FShader shader { get { return _shader; } set { _shader = value; } }

	public virtual void UpdateFacets() { _firstFacetIndex = _isOnStage ? 0 : -1; }

	/// <summary>
	/// This only clears the dirty flag, and the sprite classes here don't override it, so no
	/// vertices, uvs or colours are ever written. In Futile, each sprite type fills the render
	/// layer's arrays at this point.
	/// </summary>
	public virtual void PopulateRenderLayer() { _isMeshDirty = false; }

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		_firstFacetIndex = -1;
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		bool wasDirty = _isMatrixDirty || _isAlphaDirty || shouldForceDirty;
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		if (shouldUpdateDepth) UpdateFacets();
		if (wasDirty || shouldUpdateDepth) _isMeshDirty = true;
		if (_isMeshDirty) PopulateRenderLayer();
	}
}

public class FSprite : FFacetNode
{
	protected Color _color = Color.white, _alphaColor = Color.white;
	protected float _anchorX = 0.5f, _anchorY = 0.5f;
	protected Vector2[] _localVertices = new Vector2[4];
	protected Rect _localRect;

	protected FSprite() { }
	public FSprite(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName)) { }
	public FSprite(FAtlasElement element)
	{
		Init(FFacetType.Quad, element, 1);
		UpdateLocalVertices();
	}

	/// <summary>Local rectangle from the element size and the anchors; corners top-left, top-right, bottom-right, bottom-left.</summary>
	public virtual void UpdateLocalVertices()
	{
		float w = LocalWidth, h = LocalHeight;
		_localRect = new Rect(-_anchorX * w, -_anchorY * h, w, h);
		_localVertices[0].Set(_localRect.xMin, _localRect.yMax);
		_localVertices[1].Set(_localRect.xMax, _localRect.yMax);
		_localVertices[2].Set(_localRect.xMax, _localRect.yMin);
		_localVertices[3].Set(_localRect.xMin, _localRect.yMin);
		_isMeshDirty = true;
	}

	internal virtual float LocalWidth { get { return _element.sourceSize.x; } }
	internal virtual float LocalHeight { get { return _element.sourceSize.y; } }

	public override void UpdateDepthMatrixAlpha(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		base.UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		_alphaColor = _color;
		_alphaColor.a = _color.a * _concatenatedAlpha;
	}

	public FAtlasElement element
	{
		get { return _element; }
		set { if (_element != value) { _element = value; UpdateLocalVertices(); } }
	}

	public void SetElementByName(string elementName) { element = Futile.atlasManager.GetElementWithName(elementName); }

	public virtual Color color { get { return _color; } set { _color = value; _isAlphaDirty = true; } }

	public virtual float width { get { return _scaleX * LocalWidth; } set { _scaleX = value / LocalWidth; _isMatrixDirty = true; } }
	public virtual float height { get { return _scaleY * LocalHeight; } set { _scaleY = value / LocalHeight; _isMatrixDirty = true; } }

	public float anchorX { get { return _anchorX; } set { _anchorX = value; UpdateLocalVertices(); } }
	public float anchorY { get { return _anchorY; } set { _anchorY = value; UpdateLocalVertices(); } }

	/// <summary>The drawn rectangle in the sprite's own space (before its scale).</summary>
	public Rect textureRect { get { return _localRect; } }
}

/// <summary>A sprite stretched to width x height with fixed insets (top, right, bottom, left).</summary>
public class FSliceSprite : FSprite
{
	float _width, _height;
	public float insetTop, insetRight, insetBottom, insetLeft;

	public FSliceSprite(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft)
		: this(Futile.atlasManager.GetElementWithName(elementName), width, height, insetTop, insetRight, insetBottom, insetLeft) { }

	public FSliceSprite(FAtlasElement element, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft)
	{
		_width = width;
		_height = height;
		this.insetTop = insetTop; this.insetRight = insetRight; this.insetBottom = insetBottom; this.insetLeft = insetLeft;
		// The insets are only stored, and the local rectangle comes from width and height alone.
		// In Futile, the insets split the element into nine quads whose edges keep their size
		// while the centre stretches.
		Init(FFacetType.Quad, element, 9);
		UpdateLocalVertices();
	}

	internal override float LocalWidth { get { return _width; } }
	internal override float LocalHeight { get { return _height; } }
	public override float width { get { return _width; } set { _width = value; UpdateLocalVertices(); } }
	public override float height { get { return _height; } set { _height = value; UpdateLocalVertices(); } }
}

/// <summary>A sprite shown only in part (amounts 0..1 from the left and the top); the amounts are only kept.</summary>
public class FWipeSprite : FSprite
{
	public FWipeSprite(string elementName) : base(elementName) { }
	public float wipeLeftAmount = 1, wipeTopAmount = 1;
}

/// <summary>A sprite shown as a pie of percentage (0..1) from baseAngle; the share is only kept.</summary>
public class FRadialWipeSprite : FSprite
{
	public bool isClockwise;
	public float baseAngle, percentage;
	public FRadialWipeSprite(string elementName, bool isClockwise, float baseAngle, float percentage) : base(elementName)
	{
		this.isClockwise = isClockwise;
		this.baseAngle = baseAngle;
		this.percentage = percentage;
	}
}
