/*
 * Wraps a Unity TextMesh on its own GameObject as a Futile node, so dynamic-font text lives in the
 * Futile display tree. The constructor creates the GameObject, assigns font, size and default
 * alignment and anchor, then hands it to Init. The properties read and write straight through to
 * the TextMesh and its renderer. FitToWidth and TruncateToWidth rebuild the text through wrapLine,
 * which measures each character by showing it alone, caches the width, and puts the original text
 * back. Width and height come from the renderer's world-space bounds.
 */
using System;
using System.Collections;
using UnityEngine;

public class NMLabel : FGameObjectNode
{
	public static TextAlignment defaultAlignment = TextAlignment.Center;
	public static TextAnchor defaultAnchor = TextAnchor.MiddleCenter;

	/// <summary>
	/// Per-label cache from char to measured float width. It is filled on first sight of a
	/// character and never cleared.
	/// </summary>
	Hashtable dict; // This is used to cache character widths for performance

	private TextMesh textMesh;
	private Renderer textMeshRenderer;

	Font _font;
	Material _fontMaterial;

	public NMLabel(Font font, string text, int fontSize, int labelWidth = -1, int labelHeight = -1)
	{
		_font = font;
		// Kept so SetupTextMesh can give the renderer the font's own material as its shared
		// material.
		_fontMaterial = font.material;

		if(dict == null){
			dict = new Hashtable();
		}
		SetupTextMesh(text, fontSize, labelWidth, labelHeight);
	}

	public TextAlignment textAlignment
	{
		get
		{
			return this.textMesh.alignment;
		}
		set
		{
			this.textMesh.alignment = value;
		}
	}

	public float lineSpacing
	{
		get
		{
			return this.textMesh.lineSpacing;
		}
		set
		{
			this.textMesh.lineSpacing = value;
		}
	}
	
	public float lineHeight
	{
		get
		{
			return this.textMesh.font.lineHeight;
		}
		// is readonly; no setter
	}
	public string text
	{
		get
		{
			return this.textMesh.text;
		}
		set
		{
			this.textMesh.text = value;
		}
	}
	
	public Color color
	{
		get
		{
			return this.textMesh.color;
		}
		set
		{
			this.textMesh.color = value;
		}
	}

	public float boundsX
	{
		get
		{
			return x;
		}
	}
	
	public float boundsY
	{
		get
		{
			// Shifted up by half a line from the anchor y; SizeToLabel uses the same offset.
			return y + (lineHeight * 0.5f);
		}
	}
	
	public float width
	{
		get
		{
			Vector3 size = this.textMeshRenderer.bounds.size;
			return size.x;
		}
	}
	
	public float height
	{
		get
		{
			Vector3 size = this.textMeshRenderer.bounds.size;
			return size.y - (lineHeight * 0.5f);
		}
	}

	public float alpha
	{
		get { return base.alpha; }
		set
		{
			base.alpha = value;

			// In Unity, reading renderer.material gives this renderer its own material instance,
			// so the alpha change applies to this label only. RGB is kept and only alpha is
			// replaced.
			Color tempColor = textMeshRenderer.material.color;
			
			textMeshRenderer.material.color = new Color(tempColor.r, tempColor.g, tempColor.b, value);
		}
	}

	public override void HandleAddedToStage()
	{
		if (this.gameObject != null)
		{
			base.HandleAddedToStage();
			
			// The GameObject is shown and hidden with stage membership, because the TextMesh
			// renders through Unity and not through Futile.
			this.gameObject.SetActive(true);
		}
	}
	
	public override void HandleRemovedFromStage()
	{
		if (this.gameObject != null)
		{
			this.gameObject.SetActive(false);
		}
		
		base.HandleRemovedFromStage();
	}

	private void SetupTextMesh(string text, int fontSize, int labelWidth, int labelHeight)
	{
		GameObject tObj = new GameObject("NMLabel");
		
		this.textMesh = tObj.AddComponent<TextMesh>();
		
		this.textMesh.font = _font;
		this.textMesh.text = text;
		this.textMesh.fontSize = fontSize;
		
		this.textMesh.alignment = NMLabel.defaultAlignment;
		this.textMesh.anchor = NMLabel.defaultAnchor;
		
		//Get a renderer and assign material properties - if you need to move the material between atlases, this is the place to do it.
		this.textMeshRenderer = this.textMesh.GetComponent<Renderer>();
		this.textMeshRenderer.sharedMaterial = _fontMaterial;
		this.textMeshRenderer.receiveShadows = false;
		this.textMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		
		Init(tObj, true, true, true);
	}

	// Split the text in half if it is wider than wantedWidth.
	public void Split(float wantedWidth)
	{
		string ss = this.textMesh.text;
		if(this.width > wantedWidth){
			// Inserts at the character midpoint, whatever the character: "Hello World" (11 chars)
			// becomes "Hello\n World".
			this.textMesh.text = ss.Insert(ss.Length/2, "\n");
		}
	}

	public void FitToWidth(float wantedWidth, int maxLines = -1)
	{
		string ss = this.textMesh.text;
		this.textMesh.text = String.Empty;
		
		// Existing line breaks are kept; each source line is wrapped on its own and the pieces are
		// rejoined with "\n".
		string[] lines = ss.Split('\n');
		int nlines = 0;
		bool doNewline = false;
		foreach(string lit in lines){
			if(doNewline){
				this.textMesh.text += "\n";
			}
			// Passes the line breaks still allowed, one less than the lines left of maxLines, or -1
			// for no limit.
			this.textMesh.text += this.wrapLine(lit, wantedWidth, (maxLines == -1) ? -1 : maxLines-nlines-1);
			
			nlines++;
			// Counts source lines, not wrapped lines, and drops every source line after maxLines.
			if(maxLines != -1 && nlines >= maxLines){
				break;
			}
			
			doNewline = true;
		}
	}
	
	public void TruncateToWidth(float wantedWidth)
	{
		string ss = this.textMesh.text;
		// maxLines 0 allows no new line, so the text stops after the last whole word that fits, or
		// is cut mid-word if the first word alone is too wide.
		this.textMesh.text = wrapLine(ss, wantedWidth, 0);
	}

	private string wrapLine(string s, float w, int maxLines = -1)
	{
		// return an unmodified (non-word-wrapped string as appropriate)
		if(w == 0 || s.Length <= 0){
			// A width of 0 or an empty string returns the input unchanged.
			return s;
		}
		
		// preserve this.textMesh.text as measuring characters overwrites it
		char[] ca = s.ToCharArray();
		// wordStack is the width of the word being built, and stack is the width already on the
		// current output line.
		float wordStack = 0;
		float stack = 0;
		
		string word = String.Empty;
		string wrapped = String.Empty;
		
		// Measuring below overwrites textMesh.text, so the caller's text is saved here and
		// restored before returning.
		string savedText = this.textMesh.text;
		int nlines = 0;
		
		bool embeddedMarkup = false;
		for(int i=0; i<ca.Length; i++){
			char c = ca[i];
			float charWidth = 0;
			
			// As measuring character sizes on the TextMesh is slow, we cache the width of
			// each character once it has been measured.
			if(dict.ContainsKey(c)){// if size is cached
				charWidth = (float)dict[c];
			}else{// otherwise, size is calculated and then cached
				
				this.textMesh.text = String.Empty + c;
				// Rotation is reset for the measurement so the axis-aligned bounds give the
				// glyph's true width, then it is put back.
				Quaternion saveRotation = this.textMeshRenderer.transform.rotation;
				this.textMeshRenderer.transform.rotation = Quaternion.identity;
				charWidth = this.textMeshRenderer.bounds.size.x;
				this.textMeshRenderer.transform.rotation = saveRotation;
				
				dict.Add(c, charWidth);
			}

			// space; so we can add the word size and start a new word
			// last character, we need to update stacks too
			if((c == ' ') || (i == ca.Length-1)){
				
				// last character can be any character
				if(c != ' '){
					// The final character is folded into the word here so the last word is placed
					// before the loop ends.
					word += c.ToString();
					wordStack += charWidth;
				}
				
				// Good to add to the existing line
				if(stack + wordStack < w){
					// A strict comparison, so a word that exactly fills the width goes to the next
					// line.
					stack += wordStack;
					wrapped += word;
				}else{// start on a new line
					// stop here if maxLines is set and has been reached
					if(maxLines != -1 && nlines >= maxLines){
						// Stops before placing the word, so words that do not fit once the line
						// budget is used up are dropped.
						break;
					}
					
					stack = wordStack;
					// The only space left in a word is its leading one, so this turns the gap
					// before the word into the line break.
					wrapped += word.Replace(" ", "\n");
					
					nlines++;
				}
				
				word = String.Empty;
				wordStack = 0;
			}
			
			// Anytime we see a '<' we ignore TextMesh style formatting
			if(c == '<'){
				embeddedMarkup = true;
			}
			// Anytime we see a '>' we stop ignoring TextMesh formatting
			if(c == '>'){
				embeddedMarkup = false;
			}
			
			// If we are embedding markup then this shouldn't effect the size of the finished `word`
			if(embeddedMarkup){
				// Characters inside a markup tag add no width, so tags such as colour or size do
				// not trigger wrapping.
				charWidth = 0;
			}

			// start a new line if we've gone too far (*without* changing word content)
			if(wordStack + charWidth >= w){
				// A single word wider than w is broken here. The part so far ends the line, or ends
				// the text once maxLines is reached, and the current character starts a fresh word
				// on the new line.
				if(maxLines != -1 && nlines >= maxLines){
					wrapped += word;
					break;
				}
				stack = 0;
				wrapped = wrapped + word + "\n";
				nlines++;
				
				word = c.ToString();
				wordStack = charWidth;
			}else{// add a new character
				word += c.ToString();
				wordStack += charWidth;
			}
		}
		
		// reset our real text
		this.textMesh.text = savedText;
		return wrapped;
	}
	
	public void SizeToLabel(FSprite sprite, float padding = 0)
	{
		// Places and sizes the sprite around the label using the same half-line vertical offset as
		// boundsY. Padding is added as twice its value to width but only half its value to height.
		sprite.x = this.x - padding*0.5f;
		sprite.y = this.y + this.lineHeight*0.5f - padding*0.5f;
		sprite.width = this.width + padding*2;
		sprite.height = this.height + padding*0.5f;
	}
}
