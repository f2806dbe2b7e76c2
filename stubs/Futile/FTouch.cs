// Stand-in for the Futile 2D framework: touches from the engine's Input, the touch manager and FButton.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A touch in global points (origin at the screen centre, y up).</summary>
public class FTouch
{
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
}

public interface FSingleTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
}

public interface FCapturedTouchableInterface { }

/// <summary>A new touch goes to the single-touch targets front-most first (stage order, then draw order); the first that
/// answers true keeps that touch until it ends.</summary>
public class FTouchManager
{
	readonly List<FSingleTouchableInterface> _targets = new List<FSingleTouchableInterface>();
	FSingleTouchableInterface _captured;
	int _capturedFinger = -1;

	public void AddSingleTouchTarget(FSingleTouchableInterface target) { if (!_targets.Contains(target)) _targets.Add(target); }
	public void RemoveSingleTouchTarget(FSingleTouchableInterface target) { _targets.Remove(target); }

	static int Order(Dictionary<FNode, int> order, FNode node, int next)
	{
		order[node] = next++;
		if (node is FContainer c) for (int i = 0; i < c.GetChildCount(); i++) next = Order(order, c.GetChildAt(i), next);
		return next;
	}

	internal void Update()
	{
		// Only Input.touches is read. Futile's touch manager also turns mouse presses into a
		// touch, which this stub does not.
		foreach (Touch t in Input.touches)
		{
			FTouch touch = new FTouch
			{
				fingerId = t.fingerId, phase = t.phase,
				position = new Vector2((t.position.x - Futile.screen.pixelWidth / 2) * Futile.displayScaleInverse, (t.position.y - Futile.screen.pixelHeight / 2) * Futile.displayScaleInverse)
			};
			if (t.phase == TouchPhase.Began)
			{
				// While any target holds a touch, every new touch is dropped. In Futile, each
				// single-touch target can capture its own touch at the same time as the others.
				if (_captured != null) continue;
				Dictionary<FNode, int> order = new Dictionary<FNode, int>();
				int next = 0;
				foreach (FStage stage in Futile.stages) next = Order(order, stage, next);
				List<FSingleTouchableInterface> targets = _targets.FindAll(x => x is FNode n && order.ContainsKey(n) && n.isOnStage);
				targets.Sort((p, q) => order[(FNode)q].CompareTo(order[(FNode)p]));
				foreach (FSingleTouchableInterface target in targets)
					if (target.HandleSingleTouchBegan(touch)) { _captured = target; _capturedFinger = t.fingerId; break; }
			}
			else if (_captured != null && t.fingerId == _capturedFinger)
			{
				FSingleTouchableInterface target = _captured;
				if (t.phase == TouchPhase.Moved) target.HandleSingleTouchMoved(touch);
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					_captured = null;
					_capturedFinger = -1;
					if (t.phase == TouchPhase.Ended) target.HandleSingleTouchEnded(touch);
					else target.HandleSingleTouchCanceled(touch);
				}
			}
		}
	}
}

/// <summary>A sprite (and optional label) that is pressed by touches inside its rectangle: hitRect in the button's space when set,
/// else the sprite's rectangle; while held, expansionAmount widens it.</summary>
public class FButton : FContainer, FSingleTouchableInterface
{
	protected FSprite _sprite;
	protected FLabel _label;
	protected FAtlasElement _upElement, _downElement;
	protected Color _upColor = Color.white, _downColor = Color.white;
	protected bool _isTouchDown;
	Rect _hitRect;
	bool _hasHitRect, _hasColors;
	public float expansionAmount = 10;

	public event Action<FButton> SignalPress, SignalRelease;

	public FButton(string upElementName, string downElementName = null)
	{
		_upElement = Futile.atlasManager.GetElementWithName(upElementName);
		_downElement = downElementName == null ? _upElement : Futile.atlasManager.GetElementWithName(downElementName);
		_sprite = new FSprite(_upElement);
		AddChild(_sprite);
		EnableSingleTouch();
	}

	public FSprite sprite { get { return _sprite; } }
	public FLabel label { get { return _label; } }

	public Rect hitRect
	{
		get
		{
			if (_hasHitRect) return _hitRect;
			Rect r = _sprite.textureRect;
			float x1 = _sprite.x + r.xMin * _sprite.scaleX, x2 = _sprite.x + r.xMax * _sprite.scaleX, y1 = _sprite.y + r.yMin * _sprite.scaleY, y2 = _sprite.y + r.yMax * _sprite.scaleY;
			return new Rect(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
		}
		set { _hitRect = value; _hasHitRect = true; }
	}

	public virtual FLabel AddLabel(string fontName, string text, Color color)
	{
		if (_label != null) RemoveChild(_label);
		_label = new FLabel(fontName, text);
		_label.color = color;
		AddChild(_label);
		return _label;
	}

	public virtual void SetColors(Color upColor, Color downColor)
	{
		_upColor = upColor;
		_downColor = downColor;
		_hasColors = true;
		_sprite.color = _isTouchDown ? _downColor : _upColor;
	}

	bool IsInside(FTouch touch, float expansion)
	{
		Rect r = hitRect;
		Vector2 p = GlobalToLocal(touch.position);
		return p.x >= r.xMin - expansion && p.x <= r.xMax + expansion && p.y >= r.yMin - expansion && p.y <= r.yMax + expansion;
	}

	void SetDown(bool down)
	{
		_isTouchDown = down;
		_sprite.element = down ? _downElement : _upElement;
		if (_hasColors) _sprite.color = down ? _downColor : _upColor;
	}

	public virtual bool HandleSingleTouchBegan(FTouch touch)
	{
		if (!IsAncestryVisible() || !IsInside(touch, 0)) return false;
		SetDown(true);
		SignalPress?.Invoke(this);
		return true;
	}

	public virtual void HandleSingleTouchMoved(FTouch touch) { SetDown(IsInside(touch, expansionAmount)); }

	public virtual void HandleSingleTouchEnded(FTouch touch)
	{
		bool inside = IsInside(touch, expansionAmount);
		SetDown(false);
		if (inside) SignalRelease?.Invoke(this);
	}

	public virtual void HandleSingleTouchCanceled(FTouch touch) { SetDown(false); }
}
