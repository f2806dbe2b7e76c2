/*
 * Settings for a drawn border: thickness, colour, gradient flag, and top and bottom quads that
 * start null. Clone builds a new border through the copy constructor, which takes every field from
 * the model.
 */
using UnityEngine;

public class FDrawingBorder
{
	public Color color;
	public float thickness;
	public bool gradient;
	public FDrawingQuad topQuad;
	public FDrawingQuad bottomQuad;


	public FDrawingBorder(float thickness, Color color, bool gradient)
	{
		this.thickness = thickness;
		this.gradient = gradient;
		this.color = color;
		topQuad = bottomQuad = null;
	}
	
	public FDrawingBorder(FDrawingBorder model)
	{
		Copy(model);
	}
	
	public FDrawingBorder Clone() { return new FDrawingBorder(this); }
	
	public void Copy(FDrawingBorder model)
	{
		thickness = model.thickness;
		gradient = model.gradient;
		color  =model.color;
		topQuad = model.topQuad;
		bottomQuad = model.bottomQuad;
	}
}
