/*
 * Label drawn with a runtime system font. Each text or style change asks the font to place the
 * needed characters in its texture at the label's size and style, then rebuilds the letter quads
 * from the font's layout. The label adds itself to the font's label list. The stage is told to
 * rebuild only when the number of quads changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FDFontLabel : FLabel
{
	/// <summary>
	/// Fixed at construction; FontSize only reads it.
	/// </summary>
	protected int dynamicFontSize = 32; //points

	protected FontStyle dynamicFontStyle = FontStyle.Normal;

	public FDFontLabel (string fontName, string text, int fontSize) : this(fontName, text, fontSize, new FTextParams()) {}
	public FDFontLabel (string fontName, string text, float fontSize) : this(fontName, text, (int)fontSize, new FTextParams()) {}

	public FDFontLabel(string fontName, string text, float fontSize, FTextParams textParams) : this(fontName, text, (int) fontSize, textParams) {}

	public FDFontLabel(string fontName, string text, int fontSize, FTextParams textParams)
	{
		dynamicFontSize = fontSize;
		_fontName = fontName;
		_text = text;
		_textParams = textParams;
		// The cast below requires the font registered under this name to be an FDynamicFont.
		_font = FDynamicFont.dynamicsFonts[fontName];
		FDynamicFont fontUsed = (FDynamicFont)_font;

		fontUsed.dynamicFont.RequestCharactersInTexture(text, dynamicFontSize, dynamicFontStyle);

		shader = FShader.AdditiveColor;
		Init(FFacetType.Quad,_font.element,0);
		CreateTextQuads();
		fontUsed.labels.Add(new WeakReference<FDFontLabel>(this));
	}
	
	public override string text
	{
		get 
		{ 
			return _text;
		}
		 
		set 
		{
			// Assigning the same text does nothing, so no characters are re-requested and no quads
			// are rebuilt.
			if( _text != value)
			{
				_text = value; 
				FDynamicFont fontUsed = (FDynamicFont)_font;
				fontUsed.dynamicFont.RequestCharactersInTexture(_text, dynamicFontSize, dynamicFontStyle);
				_doesTextNeedUpdate = true;
				CreateTextQuads();
			}
		}
	}

	public FontStyle Style
	{
		get { return dynamicFontStyle; }
		// Goes through MarkHasChanged so characters are re-requested in the new style before the
		// quads are rebuilt.
		set
		{
			dynamicFontStyle = value;
			MarkHasChanged();
		}
	}

	public int FontSize
	{
		get { return dynamicFontSize; }
	}
	
	~FDFontLabel()
	{
		FDynamicFont fontUsed = (FDynamicFont)_font;
		fontUsed.labels.RemoveAll(reference => { FDFontLabel label; return !reference.TryGetTarget(out label); });
	}
	
	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		CreateTextQuads();
	}
	
	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		
		_doesTextNeedUpdate = true; //this lets the label update itself again if it is re-added to the stage
		_isMeshDirty = true;
	}
	
	public void MarkHasChanged()
	{
		
		_doesTextNeedUpdate = true; //if we somehow lose the label we want to get it back next time we're on stage    
		_isMeshDirty = true;
		FDynamicFont fontUsed = (FDynamicFont)_font;

		fontUsed.dynamicFont.RequestCharactersInTexture(_text, dynamicFontSize, dynamicFontStyle);
		CreateTextQuads();	
	}
	
	public override void CreateTextQuads()
	{
		_doesTextNeedUpdate = false;
		int oldNeeded = _numberOfFacetsNeeded;
		FDynamicFont fontUsed = (FDynamicFont)_font;
		_letterQuadLines = fontUsed.GetQuadInfoForText(_text, dynamicFontSize, dynamicFontStyle, _textParams);


		_numberOfFacetsNeeded = 0;
		// Example: lines holding 5 and 3 quads give 8 facets; if 8 were needed before, the stage
		// is not notified.
		for(int l = 0, lLength = _letterQuadLines.Length; l < lLength; l++)
		{
			_numberOfFacetsNeeded += _letterQuadLines[l].quads.Length;
		}
		
		if(_isOnStage)
		{
			if(_numberOfFacetsNeeded - oldNeeded != 0)
			{
				_stage.HandleFacetsChanged();
			}
		}
		
		UpdateLocalPosition();
	}
}
