// Stand-in for the Futile 2D framework: the node tree (FMatrix, FNode, FContainer, FStage, FGameObjectNode).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>2D affine matrix: x' = a*x + c*y + tx, y' = b*x + d*y + ty.</summary>
public class FMatrix
{
	public float a = 1, b, c, d = 1, tx, ty;

	public void SetScaleRotateTranslate(float scaleX, float scaleY, float rotationDegrees, float x, float y)
	{
		float r = -rotationDegrees * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
		a = scaleX * cos; b = scaleX * sin; c = -scaleY * sin; d = scaleY * cos; tx = x; ty = y;
	}

	public void SetConcat(FMatrix p, FMatrix l)
	{
		float na = p.a * l.a + p.c * l.b, nb = p.b * l.a + p.d * l.b, nc = p.a * l.c + p.c * l.d, nd = p.b * l.c + p.d * l.d;
		float ntx = p.a * l.tx + p.c * l.ty + p.tx, nty = p.b * l.tx + p.d * l.ty + p.ty;
		a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
	}

	public Vector2 Transform(Vector2 v) { return new Vector2(a * v.x + c * v.y + tx, b * v.x + d * v.y + ty); }

	public Vector2 InverseTransform(Vector2 v)
	{
		float det = a * d - b * c, x = v.x - tx, y = v.y - ty;
		return new Vector2((d * x - c * y) / det, (a * y - b * x) / det);
	}

	public void ApplyVector3FromLocalVector2(ref Vector3 target, Vector2 local, float z = 0)
	{
		target.x = a * local.x + c * local.y + tx;
		target.y = b * local.x + d * local.y + ty;
		target.z = z;
	}
}

public class FNode
{
	protected float _x, _y, _scaleX = 1, _scaleY = 1, _rotation, _alpha = 1, _concatenatedAlpha = 1;
	protected bool _isVisible = true, _isMatrixDirty = true, _isAlphaDirty = true, _isOnStage;
	protected FContainer _container;
	protected FStage _stage;
	protected FMatrix _matrix = new FMatrix(), _concatenatedMatrix = new FMatrix();
	public object data;
	Action _onUpdate, _onPreUpdate;
	static readonly FMatrix Identity = new FMatrix();
	bool _isSingleTouchable;

	public virtual float x { get { return _x; } set { _x = value; _isMatrixDirty = true; } }
	public virtual float y { get { return _y; } set { _y = value; _isMatrixDirty = true; } }
	public virtual float scaleX { get { return _scaleX; } set { _scaleX = value; _isMatrixDirty = true; } }
	public virtual float scaleY { get { return _scaleY; } set { _scaleY = value; _isMatrixDirty = true; } }
	public virtual float scale { get { return _scaleX; } set { _scaleX = _scaleY = value; _isMatrixDirty = true; } }
	/// <summary>Degrees, clockwise.</summary>
	public virtual float rotation { get { return _rotation; } set { _rotation = value; _isMatrixDirty = true; } }
	public virtual float alpha { get { return _alpha; } set { _alpha = Math.Max(0, Math.Min(1, value)); _isAlphaDirty = true; } }
	public virtual bool isVisible { get { return _isVisible; } set { _isVisible = value; } }
	public FContainer container { get { return _container; } }
	public FStage stage { get { return _stage; } }
	public bool isOnStage { get { return _isOnStage; } }

	public Vector2 GetPosition() { return new Vector2(_x, _y); }
	public void SetPosition(float newX, float newY) { x = newX; y = newY; }
	public void SetPosition(Vector2 p) { SetPosition(p.x, p.y); }

	/// <summary>Local to global (screen points) from the current values up the tree.</summary>
	internal FMatrix ComputeConcatenatedMatrix()
	{
		FMatrix m = new FMatrix();
		m.SetScaleRotateTranslate(_scaleX, _scaleY, _rotation, _x, _y);
		if (_container != null) m.SetConcat(_container.ComputeConcatenatedMatrix(), m);
		return m;
	}

	internal float ComputeConcatenatedAlpha() { return _alpha * (_container == null ? 1 : _container.ComputeConcatenatedAlpha()); }

	internal bool IsAncestryVisible() { return _isVisible && (_container == null || _container.IsAncestryVisible()); }

	public Vector2 LocalToGlobal(Vector2 local) { return ComputeConcatenatedMatrix().Transform(local); }
	public Vector2 GlobalToLocal(Vector2 global) { return ComputeConcatenatedMatrix().InverseTransform(global); }
	public Vector2 OtherToLocal(FNode otherNode, Vector2 otherVector) { return GlobalToLocal(otherNode.LocalToGlobal(otherVector)); }
	public Vector2 LocalToOther(Vector2 localVector, FNode otherNode) { return otherNode.GlobalToLocal(LocalToGlobal(localVector)); }

	public void RemoveFromContainer() { if (_container != null) _container.RemoveChild(this); }
	public void MoveToFront() { if (_container != null) _container.Reorder(this, -1, 0); }
	public void MoveToBack() { if (_container != null) _container.Reorder(this, null, 0); }
	public void MoveInFrontOfOtherNode(FNode other) { if (_container != null && other.container == _container) _container.Reorder(this, other, 1); }
	public void MoveBehindOtherNode(FNode other) { if (_container != null && other.container == _container) _container.Reorder(this, other, 0); }

	internal void HandleAddedToContainer(FContainer container) { _container = container; _isMatrixDirty = _isAlphaDirty = true; }
	internal void HandleRemovedFromContainer() { _container = null; }

	public virtual void HandleAddedToStage()
	{
		_isOnStage = true;
		_stage = this as FStage ?? (_container == null ? null : _container.stage);
		if (_onUpdate != null) Futile.Listen(_onUpdate, false, true);
		if (_onPreUpdate != null) Futile.Listen(_onPreUpdate, true, true);
		if (_isSingleTouchable) Futile.touchManager.AddSingleTouchTarget((FSingleTouchableInterface)this);
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	public virtual void HandleRemovedFromStage()
	{
		_isOnStage = false;
		if (_onUpdate != null) Futile.Listen(_onUpdate, false, false);
		if (_onPreUpdate != null) Futile.Listen(_onPreUpdate, true, false);
		if (_isSingleTouchable) Futile.touchManager.RemoveSingleTouchTarget((FSingleTouchableInterface)this);
		if (_stage != null) _stage.HandleFacetsChanged();
		_stage = null;
	}

	/// <summary>The handler is called every frame while the node is on a stage.</summary>
	public void ListenForUpdate(Action handler) { SetListener(ref _onUpdate, handler, false); }
	public void RemoveListenForUpdate() { SetListener(ref _onUpdate, null, false); }
	public void ListenForPreUpdate(Action handler) { SetListener(ref _onPreUpdate, handler, true); }

	void SetListener(ref Action slot, Action handler, bool pre)
	{
		if (_isOnStage && slot != null) Futile.Listen(slot, pre, false);
		slot = handler;
		if (_isOnStage && slot != null) Futile.Listen(slot, pre, true);
	}

	public void EnableSingleTouch()
	{
		_isSingleTouchable = true;
		if (_isOnStage) Futile.touchManager.AddSingleTouchTarget((FSingleTouchableInterface)this);
	}

	public void DisableSingleTouch()
	{
		_isSingleTouchable = false;
		if (this is FSingleTouchableInterface target) Futile.touchManager.RemoveSingleTouchTarget(target);
	}

	/// <summary>Brings the matrices and the concatenated alpha up to date from the container's.</summary>
	public virtual void UpdateDepthMatrixAlpha(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		if (_isMatrixDirty || shouldForceDirty)
		{
			_isMatrixDirty = false;
			_matrix.SetScaleRotateTranslate(_scaleX, _scaleY, _rotation, _x, _y);
		}
		_concatenatedMatrix.SetConcat(_container == null ? Identity : _container._concatenatedMatrix, _matrix);
		_isAlphaDirty = false;
		_concatenatedAlpha = _alpha * (_container == null ? 1 : _container._concatenatedAlpha);
	}

	public virtual void Redraw(bool shouldForceDirty, bool shouldUpdateDepth) { UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth); }
}

public class FContainer : FNode
{
	protected List<FNode> _childNodes = new List<FNode>();
	float _lastConcatenatedAlpha = -1;

	public void AddChild(FNode node)
	{
		// Re-adding a node already here moves it to the end without flagging the stage's facets as
		// changed, unlike Futile, which also calls HandleFacetsChanged when on stage.
		if (node.container == this) { _childNodes.Remove(node); _childNodes.Add(node); return; }
		node.RemoveFromContainer();
		_childNodes.Add(node);
		node.HandleAddedToContainer(this);
		if (_isOnStage) node.HandleAddedToStage();
	}

	public void RemoveChild(FNode node)
	{
		if (node.container != this) return;
		if (_isOnStage) node.HandleRemovedFromStage();
		_childNodes.Remove(node);
		node.HandleRemovedFromContainer();
	}

	public void RemoveAllChildren() { foreach (FNode node in _childNodes.ToArray()) RemoveChild(node); }
	public int GetChildCount() { return _childNodes.Count; }
	public FNode GetChildAt(int index) { return _childNodes[index]; }

	/// <summary>other null: to the back; other -1 (any non-node): to the front; else behind (offset 0) or in front of (offset 1) other.</summary>
	internal void Reorder(FNode node, object other, int offset)
	{
		_childNodes.Remove(node);
		int index = other == null ? 0 : other is FNode o ? _childNodes.IndexOf(o) + offset : _childNodes.Count;
		_childNodes.Insert(Math.Max(0, Math.Min(index, _childNodes.Count)), node);
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	public override void HandleAddedToStage()
	{
		if (_isOnStage) return;
		base.HandleAddedToStage();
		foreach (FNode child in _childNodes.ToArray()) if (child.container == this) child.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage()
	{
		if (!_isOnStage) return;
		base.HandleRemovedFromStage();
		foreach (FNode child in _childNodes.ToArray()) if (child.container == this) child.HandleRemovedFromStage();
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		bool matrixDirty = _isMatrixDirty || shouldForceDirty;
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		bool force = shouldForceDirty || matrixDirty || _lastConcatenatedAlpha != _concatenatedAlpha;
		_lastConcatenatedAlpha = _concatenatedAlpha;
		foreach (FNode child in _childNodes.ToArray()) if (child.container == this) child.Redraw(force, shouldUpdateDepth);
	}
}

public class FStage : FContainer
{
	public string name;
	bool _facetsChanged = true;

	public FStage(string name) { this.name = name; }

	public void HandleFacetsChanged() { _facetsChanged = true; }

	internal void Redraw()
	{
		bool depth = _facetsChanged;
		_facetsChanged = false;
		Redraw(false, depth);
	}
}

/// <summary>Puts a Unity GameObject in the node tree: its transform follows the node's global position, rotation and scale.</summary>
public class FGameObjectNode : FNode
{
	protected GameObject _gameObject;
	protected bool _shouldLinkPosition, _shouldLinkRotation, _shouldLinkScale;
	public bool shouldDestroyOnRemoveFromStage = true;

	protected FGameObjectNode() { }

	protected void Init(GameObject gameObject, bool shouldLinkPosition, bool shouldLinkRotation, bool shouldLinkScale)
	{
		_gameObject = gameObject;
		_shouldLinkPosition = shouldLinkPosition;
		_shouldLinkRotation = shouldLinkRotation;
		_shouldLinkScale = shouldLinkScale;
	}

	public GameObject gameObject { get { return _gameObject; } set { _gameObject = value; } }

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		if (shouldDestroyOnRemoveFromStage && _gameObject != null)
		{
			UnityEngine.Object.Destroy(_gameObject);
			_gameObject = null;
		}
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		base.Redraw(shouldForceDirty, shouldUpdateDepth);
		if (_gameObject == null) return;
		FMatrix m = _concatenatedMatrix;
		Transform t = _gameObject.transform;
		if (_shouldLinkPosition) t.localPosition = new Vector3(m.tx, m.ty, 0);
		if (_shouldLinkRotation) t.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(m.b, m.a) * Mathf.Rad2Deg);
		if (_shouldLinkScale) t.localScale = new Vector3(Mathf.Sqrt(m.a * m.a + m.b * m.b), Mathf.Sqrt(m.c * m.c + m.d * m.d), 1);
	}
}
