// A sprite showing a sub-rectangle of an atlas element; the rectangle is given in 0..1 of the element
// (origin bottom left) and the sprite's size is that part of the element.
using UnityEngine;

public class FSubSprite : FSprite
{
	public FSubSprite(string elementName, Rect subRect) : base(SubElement(Futile.atlasManager.GetElementWithName(elementName), subRect))
	{
	}

	private static FAtlasElement SubElement(FAtlasElement element, Rect subRect)
	{
		FAtlasElement sub = new FAtlasElement(element.name, element.atlas, element.sourceSize.x * subRect.width, element.sourceSize.y * subRect.height);
		Rect uv = element.uvRect;
		sub.uvRect = new Rect(uv.x + subRect.x * uv.width, uv.y + subRect.y * uv.height, subRect.width * uv.width, subRect.height * uv.height);
		sub.uvTopLeft = new Vector2(sub.uvRect.xMin, sub.uvRect.yMax);
		sub.uvTopRight = new Vector2(sub.uvRect.xMax, sub.uvRect.yMax);
		sub.uvBottomRight = new Vector2(sub.uvRect.xMax, sub.uvRect.yMin);
		sub.uvBottomLeft = new Vector2(sub.uvRect.xMin, sub.uvRect.yMin);
		return sub;
	}
}
