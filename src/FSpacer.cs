// A container that lays out its children in a row or a column, centred on its origin, with spacing
// between them and margins around them. Children added with AddStaticChild are kept but not laid out.
using System.Collections.Generic;
using UnityEngine;

public class FSpacer : FContainer
{
	private FSpacerType _type;
	private List<FNode> _laidOut = new List<FNode>();
	private float _width;
	private float _height;

	public bool autoUpdate;
	public float spacing;
	public float marginTop;
	public float marginBottom;
	public float marginLeft;
	public float marginRight;

	public FSpacer(FSpacerType type, bool autoUpdate = true)
	{
		_type = type;
		this.autoUpdate = autoUpdate;
		ListenForUpdate(HandleUpdate);
	}

	// Called every frame while on a stage (unless a subclass listens with its own handler).
	public virtual void HandleUpdate()
	{
	}

	// The laid-out size, margins included (without this spacer's own scale).
	public float width
	{
		get { return _width; }
		set { _width = value; }
	}

	public float height
	{
		get { return _height; }
		set { _height = value; }
	}

	public float halfWidth
	{
		get { return _width * 0.5f; }
	}

	public float halfHeight
	{
		get { return _height * 0.5f; }
	}

	new public void AddChild(FNode node)
	{
		_laidOut.Remove(node);
		_laidOut.Add(node);
		base.AddChild(node);
		if (autoUpdate)
		{
			UpdatePositions();
		}
	}

	public void AddStaticChild(FNode node)
	{
		_laidOut.Remove(node);
		base.AddChild(node);
	}

	public void UpdatePositions()
	{
		_laidOut.RemoveAll(node => node.container != this);
		bool horizontal = _type == FSpacerType.Horizontal;
		float along = 0.0f;
		float across = 0.0f;
		foreach (FNode node in _laidOut)
		{
			Vector2 size = SizeOf(node);
			along += horizontal ? size.x : size.y;
			across = Mathf.Max(across, horizontal ? size.y : size.x);
		}
		along += spacing * Mathf.Max(0, _laidOut.Count - 1);

		_width = (horizontal ? along : across) + marginLeft + marginRight;
		_height = (horizontal ? across : along) + marginTop + marginBottom;

		float centreX = (marginLeft - marginRight) * 0.5f;
		float centreY = (marginBottom - marginTop) * 0.5f;
		float pos = horizontal ? centreX - along * 0.5f : centreY + along * 0.5f;
		foreach (FNode node in _laidOut)
		{
			Vector2 size = SizeOf(node);
			if (horizontal)
			{
				node.x = pos + size.x * 0.5f;
				node.y = centreY;
				pos += size.x + spacing;
			}
			else
			{
				node.x = centreX;
				node.y = pos - size.y * 0.5f;
				pos -= size.y + spacing;
			}
		}
	}

	// The size a child takes in the layout, its own scale included.
	private static Vector2 SizeOf(FNode node)
	{
		Vector2 size = Vector2.zero;
		if (node is FSpacer)
		{
			FSpacer spacer = (FSpacer)node;
			size = new Vector2(spacer.width * spacer.scaleX, spacer.height * spacer.scaleY);
		}
		else if (node is NMLabel)
		{
			size = new Vector2(((NMLabel)node).width, ((NMLabel)node).height);
		}
		else if (node is FLabel)
		{
			Rect rect = ((FLabel)node).textRect;
			size = new Vector2(rect.width * node.scaleX, rect.height * node.scaleY);
		}
		else if (node is FSprite)
		{
			size = new Vector2(((FSprite)node).width, ((FSprite)node).height);
		}
		else if (node is FButton)
		{
			FSprite sprite = ((FButton)node).sprite;
			size = new Vector2(sprite.width * node.scaleX, sprite.height * node.scaleY);
		}
		return new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));
	}
}
