/*
 * Caches one font object per name, registering the Unity font's texture as a Futile atlas so its
 * glyphs can be drawn, and lays text out as per-line arrays of textured quads. LoadDynamicFont
 * must run before a font is used. It also hooks the font's texture-rebuild event, so every label
 * in the font's labels list is marked changed and redoes its layout. GetQuadInfoForText makes two
 * passes over the characters: the first sizes each line's quad array, and the second fills the
 * quads and each line's bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FDynamicFont : FFont
{
	/// <summary>
	/// Supplies glyph metrics and UVs; it is set only by LoadDynamicFont.
	/// </summary>
	public Font dynamicFont;
	
	/// <summary>
	/// Labels told to refresh when the texture is rebuilt, held weakly so a discarded label can be
	/// collected; nothing in this class adds or removes entries.
	/// </summary>
	public List<WeakReference<FDFontLabel>> labels = new List<WeakReference<FDFontLabel>>();

	public FDynamicFont (string fontname, FAtlasElement element) : base(fontname, element) {}
	
	/// <summary>
	/// Shared by all fonts and keyed by name, so loading the same name a second time does nothing.
	/// </summary>
	public static Dictionary<string, FDynamicFont> dynamicsFonts = new Dictionary<string, FDynamicFont>(); 
	public static void LoadDynamicFont(string fontName)
	{
		FDynamicFont font;
		if(!dynamicsFonts.TryGetValue(fontName, out font))
		{
			Debug.Log("Loading font: " + fontName);
			Font dynamicFont = Resources.Load<Font>(fontName);
			    
	        // The atlas element is given the font's own name, which is how the next lookup finds
	        // it.
	        Futile.atlasManager.LoadAtlasFromTexture( fontName, dynamicFont.material.mainTexture);
			
			FAtlasElement element = Futile.atlasManager.GetElementWithName(fontName);
			font = new FDynamicFont(fontName, element);
			font.dynamicFont = dynamicFont;
			dynamicsFonts.Add(fontName, font);
			
			dynamicFont.material.mainTexture.filterMode = FilterMode.Point;
			
			// The delegate captures this font, so a rebuild reaches only this font's labels.
			font.dynamicFont.textureRebuildCallback += delegate() 
				{
        		  font.OnFontRebuilt();
				};
		}
	}
	
	
	/// <summary>
	/// Rebuilding can move glyphs within the texture, so quads made earlier keep old UVs until
	/// their labels lay out again.
	/// </summary>
	private void OnFontRebuilt()
	{
		foreach(WeakReference<FDFontLabel> reference in this.labels)
		{
			FDFontLabel label;
			if(reference.TryGetTarget(out label)) label.MarkHasChanged();
		}
	}
  
	public FLetterQuadLine[] GetQuadInfoForText(string text, int dynamicFontSize, FontStyle dynamicFontStyle, FTextParams labelTextParams)
	{
		int fromLine = 0;
		int letterCount = 0;
		
		char[] letters = text.ToCharArray();
		
		// This is an upper bound, since n characters give at most n+1 lines; for example, "a\nb"
		// has 3 characters and 2 lines, and the array is trimmed to fromLine+1 entries below.
		FLetterQuadLine[] tempQuads = new FLetterQuadLine[letters.Length + 1];
		
		int length = letters.Length;
		
		for (int i = 0; i < length; i++)
		{
			char letter = letters[i];
			
			if(letter == '\n')
			{
				tempQuads[fromLine] = new FLetterQuadLine();
				tempQuads[fromLine].letterCount = letterCount;
				tempQuads[fromLine].quads = new FLetterQuad[letterCount];
				fromLine++;
				letterCount = 0;
			}
			else
			{
				letterCount++;
			}
		}
		
		tempQuads[fromLine] = new FLetterQuadLine();
		tempQuads[fromLine].letterCount = letterCount;
		tempQuads[fromLine].quads = new FLetterQuad[letterCount];
		
		FLetterQuadLine[] temp = tempQuads;
		tempQuads = new FLetterQuadLine[fromLine + 1];
		
		for (int i = 0; i < fromLine + 1; i++) tempQuads[i] = temp[i];
		
		fromLine = 0;
		letterCount = 0;
		
		float current_x = 0f;
		float current_y = 0f;
		
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		// Each '\n' moves current_y down by this amount, so later lines get more negative y
		// values.
		float lineHeight = dynamicFontSize + labelTextParams.scaledLineHeightOffset + _textParams.scaledLineHeightOffset;
		
		for(int i = 0; i < length; i++)
		{
			char letter = letters[i];

			if(letter == '\n')
			{
				if (letterCount == 0)
            		tempQuads[fromLine].bounds = new Rect(0, 0f, current_y, current_y - lineHeight);
				else 
					tempQuads[fromLine].bounds = new Rect(minX, minY, maxX - minX, maxY - minY);
				
				// These values are reset so that each line's bounds cover only its own glyphs.
				minX = float.MaxValue;
        		maxX = float.MinValue;
        		minY = float.MaxValue;
        		maxY = float.MinValue;
				
				current_x = 0;
				current_y -= lineHeight;
				
				fromLine++;
				letterCount = 0;
			}
			else
			{
				FLetterQuad letterQuad = new FLetterQuad();
			  
				CharacterInfo cInfo;
				// A character the font has no info for takes the metrics and UVs of the space
				// glyph instead.
				if (!dynamicFont.GetCharacterInfo(letter, out cInfo, dynamicFontSize, dynamicFontStyle))
				{
					dynamicFont.GetCharacterInfo(' ', out cInfo, dynamicFontSize, dynamicFontStyle);
				}
				
				
				// This step is added before every glyph, including the first, so a line of k
				// glyphs gets k kerning steps.
				var kerningOffset =  labelTextParams.scaledKerningOffset + _textParams.scaledKerningOffset;
				
    			current_x += kerningOffset;
				
				letterQuad.charInfo = new FCharInfo();
				
				// A flipped glyph lies rotated in the texture, so its corners map to UVs with
				// swapped axes.
				if(cInfo.flipped)
				{
					letterQuad.charInfo.uvBottomRight = new Vector2(cInfo.uv.xMin, cInfo.uv.yMax);
        		    letterQuad.charInfo.uvTopRight = new Vector2(cInfo.uv.xMax, cInfo.uv.yMax);
        		    letterQuad.charInfo.uvTopLeft = new Vector2(cInfo.uv.xMax, cInfo.uv.yMin);
        		    letterQuad.charInfo.uvBottomLeft = new Vector2(cInfo.uv.xMin, cInfo.uv.yMin);
				}
				else
				{
					letterQuad.charInfo.uvTopLeft = new Vector2(cInfo.uv.xMin, cInfo.uv.yMax);
        		    letterQuad.charInfo.uvTopRight = new Vector2(cInfo.uv.xMax, cInfo.uv.yMax);
					letterQuad.charInfo.uvBottomRight = new Vector2(cInfo.uv.xMax, cInfo.uv.yMin);
        		    letterQuad.charInfo.uvBottomLeft = new Vector2(cInfo.uv.xMin, cInfo.uv.yMin);
				}
				
				var scale = 0.8203215f;
			
			  	var charOffsetBg = 1.0f - scale;
			  	
				// For example, at size 20, (int)(0.8203215*20) is 16, plus 0.1796785 gives 16.18;
				// the quad's top sits this far below current_y plus vert.yMax.
				var offset = (int)((scale) * dynamicFontSize) + charOffsetBg;
				
				var rect = letterQuad.rect = new Rect(current_x  + cInfo.vert.x, current_y + cInfo.vert.yMax - offset, Mathf.Abs(cInfo.vert.width), Mathf.Abs(cInfo.vert.height)); 
				
				tempQuads[fromLine].quads[letterCount] = letterQuad;
				
				minX = Math.Min(minX, rect.xMin);
        		maxX = Math.Max(maxX, rect.xMax);
        		// Vertical bounds span the whole line band, from current_y down one lineHeight,
        		// not the glyph's own extent.
        		minY = Math.Min(minY, current_y - lineHeight);
        		maxY = Math.Max(maxY, current_y);
    
				// The pen moves by the glyph's advance width, not by its quad width.
				current_x += cInfo.width;
				
				letterCount++;
			}
		}
		
		// The last line has no trailing '\n', so its bounds are set here after the loop.
		if (letterCount == 0)
    		tempQuads[fromLine].bounds = new Rect(0, 0f, current_y, current_y - lineHeight);
		else 
			tempQuads[fromLine].bounds = new Rect(minX, minY, maxX - minX, maxY - minY);
			
		return tempQuads;
	}
}
