/*
 * Per-glyph record of a font sheet: source rectangle, normalized UV rect and corners, render
 * offsets, horizontal advance, sheet page and the letter text.
 */
using UnityEngine;

public class FCharInfo
{
	public int charID; // ascii value for char
	
	public float x; // position in full png
	public float y;
	public float width; // size in full png
	public float height;

	public Rect uvRect; // normalized uv rect
	public Vector2 uvTopLeft;
	public Vector2 uvTopRight;
	public Vector2 uvBottomRight;
	public Vector2 uvBottomLeft;
	
	public float offsetX; // render offsets
	public float offsetY;
	
	public float xadvance; // advancment to the right
	
	public int page; // which png
	
	public string letter;
}
