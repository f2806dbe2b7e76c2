/*
 * Builds a pressable button whose background, label and content shrink while held and spring back
 * when released, with a click requested once per press. The static Create helpers lay a label, and
 * optionally a badge, out in a horizontal FSpacer and nudge them by offsets after layout. If the
 * content plus padding on both sides is wider than the original sprite, they swap in a stretched
 * FSliceSprite. Once on stage, HandleUpdateScale runs every frame, reads the inherited
 * _isTouchDown flag, scales whichever background is visible and copies that scale onto label and
 * content.
 */
using UnityEngine;
using JalneRen;

public class NMButton : FButton
{
	/// <summary>
	/// When false, HandleUpdateScale returns at once, so there is no shrink, no downTime count and
	/// no click sound.
	/// </summary>
	public bool scaleOnPress = true;

	public FSpacer content;
	/// <summary>
	/// Gap kept on each side of the content. A slice sprite is needed once content width plus twice
	/// this exceeds the sprite width, e.g. 180 + 2 × 10 = 200 against a 150-wide sprite.
	/// </summary>
	public float innerPaddingWhenScaled = 10f;

	/// <summary>
	/// Seconds held in the current press, summed from Time.deltaTime and reset to 0 on every frame
	/// the button is not held.
	/// </summary>
	public float downTime;

	//For making a sliceSprite when the label is too long
	private FSliceSprite _sliceSprite;

	public bool makeSound = true;
	/// <summary>
	/// Set on the first held frame so the sound is requested once per press, and cleared on
	/// release.
	/// </summary>
	private bool _soundPlayed = false;

	public NMLabel label;
	public FSprite badge;

	public NMButton(string elementName) : base(elementName)
	{ }

	public static NMButton Create(string elementName)
	{
		return new NMButton(elementName);
	}
	public static NMButton CreateWithLabel(string elementName, Font font, int fontSize, Color textColor, string text, Vector2 labelOffset, bool destroyLabelOnRemove = true, float innerPadding = 10f)
	{
		NMButton newButton = Create(elementName);
		// Set before the width check below, so innerPadding changes both the overflow threshold
		// and the slice width.
		newButton.innerPaddingWhenScaled = innerPadding;

		FSpacer btnContent = new FSpacer(FSpacerType.Horizontal, false);

		newButton.label = new NMLabel(font, text, fontSize);


		newButton.label.shouldDestroyOnRemoveFromStage = destroyLabelOnRemove;

		newButton.label.color = textColor;

		btnContent.AddChild(newButton.label);

		btnContent.UpdatePositions();

		//This must be run after UpdatePositions
		newButton.label.x += labelOffset.x;
		newButton.label.y += labelOffset.y;

		newButton.AddChild(btnContent);

		// Stored so HandleUpdateScale can scale the whole spacer along with the background, and so
		// AddSliceSprite can read its width.
		newButton.content = btnContent;

		if (btnContent.width + newButton.innerPaddingWhenScaled * 2 > newButton.sprite.width)
		{
			newButton.AddSliceSprite();
		}
		
		return newButton;
	}

	public static NMButton CreateWithLabelAndBadge(string elementName, Font font, int fontSize, Color textColor, string text, string badgeElementName, Vector2 labelOffset, Vector2 badgeOffset, float spacing)
	{
		NMButton newButton = Create(elementName);

		FSpacer btnContent = new FSpacer(FSpacerType.Horizontal, false);

		// Gap between badge and label. The badge is added first, so it sits to the label's left,
		// and padding stays at the field default of 10.
		btnContent.spacing = spacing;

		newButton.badge = new FSprite(badgeElementName);
		btnContent.AddChild(newButton.badge);

		newButton.label = new NMLabel(font, text, fontSize);

		newButton.label.color = textColor;
		btnContent.AddChild(newButton.label);


		btnContent.UpdatePositions();

		//This must be run after UpdatePositions
		newButton.label.x += labelOffset.x;
		newButton.label.y += labelOffset.y;

		//This must be run after UpdatePositions
		newButton.badge.x += badgeOffset.x;
		newButton.badge.y += badgeOffset.y;

		newButton.AddChild(btnContent);

		newButton.content = btnContent;

		if (btnContent.width + newButton.innerPaddingWhenScaled * 2 > newButton.sprite.width)
		{
			newButton.AddSliceSprite();
		}

		return newButton;
	}


	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		// Per-frame updates run only while the button is on stage; HandleRemovedFromStage drops
		// them again.
		ListenForUpdate(HandleUpdateScale);
	}
	public override void HandleRemovedFromStage()
	{
		// The update listener is removed before base removal so HandleUpdateScale is not called
		// for a button that has left the stage.
		RemoveListenForUpdate(); 

		base.HandleRemovedFromStage();
	}
	public override void SetColors(Color upColor, Color downColor)
	{
		base.SetColors(upColor, downColor);

		// The base call stores the colours; these lines apply them right away to both backgrounds,
		// because either one may be the visible one.
		if (_sprite != null)
		{
			if (_isTouchDown)
			{
				_sprite.color = _downColor;
			}
			else
			{
				_sprite.color = _upColor;
			}
		}
		if (_sliceSprite != null)
		{
			if (_isTouchDown)
			{
				_sliceSprite.color = _downColor;
			}
			else
			{
				_sliceSprite.color = _upColor;
			}
		}
	}
	public void SetTextColor(Color textColor)
	{
		if (label != null)
		{
			label.color = textColor;
		}
		if (badge != null)
		{
			badge.color = textColor;
		}
	}

	/// <summary>
	/// Requires content to be set, since its width sizes the slice.
	/// </summary>
	public void AddSliceSprite()
	{
		//Expand the sprite slice for long text
		_sliceSprite = new FSliceSprite(_sprite.element, content.width + innerPaddingWhenScaled * 2, _sprite.height, 0, 20, 20, 20);
		AddChild(_sliceSprite);
		_sliceSprite.MoveToBack();

		// The slice is sent back first and then the original sprite, leaving the original hidden
		// behind it at alpha 0. Resizing the original keeps sprite.width equal to the visible
		// width for later checks.
		_sprite.MoveToBack();
		_sprite.alpha = 0;

		_sprite.width = _sliceSprite.width;
		_sprite.height = _sliceSprite.height;

		// Touches now use the slice's rectangle, so the whole widened button responds.
		hitRect = _sliceSprite.textureRect;
	}

	public void UpdateWidth(float newWidth)
	{
		// Only ever grows. After an expansion _sprite.width equals the slice width, so a later
		// call takes effect only when newWidth plus padding exceeds that width. The old slice is
		// removed first so two never stack.
		if (newWidth + innerPaddingWhenScaled * 2 > _sprite.width)
		{
			if (_sliceSprite != null)
			{
				_sliceSprite.RemoveFromContainer();
				_sliceSprite = null;
			}

			//Expand the sprite slice for long text
			_sliceSprite = new FSliceSprite(_sprite.element, newWidth + innerPaddingWhenScaled * 2, _sprite.height, 0, 20, 20, 20);
			AddChild(_sliceSprite);
			_sliceSprite.MoveToBack();
			
			_sprite.MoveToBack();
			_sprite.alpha = 0;

			_sprite.width = _sliceSprite.width;
			_sprite.height = _sliceSprite.height;

			hitRect = _sliceSprite.textureRect;
		}
	}

	protected virtual void HandleUpdateScale()
	{
		if (!scaleOnPress)
		{
			return;
		}

		if (_isTouchDown)
		{
			downTime += Time.deltaTime;

			if (_sliceSprite != null)
			{
				// With fixedDeltaTime 0.02 the step is 0.1, and Merge(1.0, 0.9, 0.1) lands on 0.9
				// without overshooting.
				_sliceSprite.scale = NMMath.Merge(scale, 0.9f, 5.0f * Time.fixedDeltaTime);
			}
			else
			{
				sprite.scale = NMMath.Merge(scale, 0.9f, 5.0f * Time.fixedDeltaTime);
			}

			if (label != null)
			{
				// Label and content copy the visible background's scale so everything shrinks
				// together.
				label.scale = (_sliceSprite == null) ? _sprite.scale : _sliceSprite.scale;
			}
			if (content != null)
			{
				content.scale = (_sliceSprite == null) ? _sprite.scale : _sliceSprite.scale;
			}

			if (makeSound && !_soundPlayed)
			{
				SoundPlayer.instance.PlaySound("Button");
				_soundPlayed = true;
			}
		}
		else
		{
			downTime = 0;
			if (_sliceSprite != null)
			{
				// Same step as the press, but toward 1.0, which restores full size after release.
				_sliceSprite.scale = NMMath.Merge(scale, 1.0f, 5.0f * Time.fixedDeltaTime);
			}
			else
			{
				sprite.scale = NMMath.Merge(scale, 1.0f, 5.0f * Time.fixedDeltaTime);
			}

			if (label != null)
			{
				label.scale = (_sliceSprite == null) ? _sprite.scale : _sliceSprite.scale;
			}
			if (content != null)
			{
				content.scale = (_sliceSprite == null) ? _sprite.scale : _sliceSprite.scale;
			}

			_soundPlayed = false;
		}
	}

}
public static class NMButtonExtensions
{
	public static FSprite AddBadge(this NMButton button, string badgeElementName)
	{
		FSpacer btnContent = new FSpacer(FSpacerType.Horizontal, false);
		FSprite btnBadge = new FSprite(badgeElementName);

		// The new spacer becomes button.content, so the press scaling applies to it. The badge is
		// returned so the caller can position or tint it.
		button.AddChild(btnContent);
		btnContent.AddChild(btnBadge);
		
		button.content = btnContent;

		return btnBadge;
	}
}
