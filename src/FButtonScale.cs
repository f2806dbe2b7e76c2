/*
 * Makes a button whose background, label and optional content ease toward a smaller scale while
 * pressed and back on release, playing the "Button" sound once per press. A handler registered for
 * updates in the constructor does the scaling, using the base button's press state. When the text,
 * the badge or a given width needs more room than the sprite, a wider slice sprite is placed
 * behind. The slice sprite then becomes the background and the hit area, and the scaling follows
 * it.
 */
using JalneRen;
using UnityEngine;

public class FButtonScale : FButton
{
	/// <summary>
	/// Set on the first update of a press and cleared on release, so the sound plays once per
	/// press.
	/// </summary>
	private bool _soundPlayed;
	private FSliceSprite _sliceSprite;
	private float _innerPaddingWhenScaled;

	public FSpacer content;

	/// <summary>
	/// Seconds held in the current press; reset to zero on release.
	/// </summary>
	public float downTime;

	public bool scaleOnPress = true;

	public FButtonScale(string upElementName, float innerPaddingWhenScaled = 10) : base(upElementName)
	{
		_innerPaddingWhenScaled = innerPaddingWhenScaled;
		ListenForUpdate(HandleUpdateScale);
	}

	public override FLabel AddLabel(string fontName, string text, Color color)
	{
		base.AddLabel(fontName, text, color);
		// Example: a 100-wide label with padding 10 needs 120. Against a 100-wide sprite, a
		// 120-wide slice sprite is built, the plain sprite is hidden and widened to match, and the
		// hit area becomes the slice's rectangle.
		if (_label.textRect.width + _innerPaddingWhenScaled * 2 > _sprite.width)
		{
			_sliceSprite = new FSliceSprite(_sprite.element, _label.textRect.width + _innerPaddingWhenScaled * 2, _sprite.height, 0,20,20,20);
			AddChild(_sliceSprite);
			_sliceSprite.MoveToBack();
			_sprite.MoveToBack();
			_sprite.alpha = 0;
			_sprite.width = _sliceSprite.width;
			_sprite.height = .9f;
			hitRect = _sliceSprite.textureRect;
		}
		return _label;
	}

	public FLabel AddLabelAndBadge(string fontName, string text, string badgeElement, Color color)
	{
		base.AddLabel(fontName, text, color);
		FSprite badge = new FSprite(badgeElement);
		AddChild(badge);
		// Shifts the label right by half the badge so label and badge are centred as a pair, with
		// the badge placed just left of the text.
		_label.x += badge.width * 0.5f;
		badge.x = _label.x - _label.textRect.width * .5f - badge.width * .5f;
		if (_label.textRect.width + badge.width + _innerPaddingWhenScaled * 2 > _sprite.width)
		{
			_sliceSprite = new FSliceSprite(_sprite.element, _label.textRect.width + badge.width + _innerPaddingWhenScaled * 2, _sprite.height, 20,20,20,20);
			AddChild(_sliceSprite);
			_sliceSprite.MoveToBack();
			_sprite.MoveToBack();
			_sprite.alpha = 0;
			_sprite.width = _sliceSprite.width;
			hitRect = _sliceSprite.textureRect;
		}

		return _label;
	}

	public void UpdateWidth(float newWidth)
	{ 
		// Rebuilds only when growing past the sprite. Because the sprite then takes the slice's
		// width, later smaller widths only resize the existing slice below.
		if ( newWidth + _innerPaddingWhenScaled * 2 > _sprite.width)
		{
			if (_sliceSprite != null)
			{
				_sliceSprite.RemoveFromContainer();
				_sliceSprite = null;
			}

			_sliceSprite = new FSliceSprite(_sprite.element, newWidth + _innerPaddingWhenScaled * 2, _sprite.height, 20,20,20,20);
			AddChild(_sliceSprite);
			_sliceSprite.MoveToBack();
			_sprite.width = _sliceSprite.width;
			_sprite.MoveToBack();
			_sprite.alpha = 0;
			hitRect = _sliceSprite.textureRect;
		}

		if (_sliceSprite != null)
		{
			_sliceSprite.width = newWidth  + _innerPaddingWhenScaled * 2;
			_sprite.width = _sliceSprite.width;
		}
	}

	public override void SetColors(Color upColor, Color downColor)
	{
		base.SetColors(upColor, downColor);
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
				_sliceSprite.scale = NMMath.Merge(_sliceSprite.scale, 0.9f, 5 * Time.fixedDeltaTime);

			}
			else
			{
				
				sprite.scale = NMMath.Merge(sprite.scale, 0.9f, 5 * Time.fixedDeltaTime);
			}

			if (label != null)
			{
				label.scale =  _sliceSprite == null ? _sprite.scale : _sliceSprite.scale;
			}

			if (content != null)
			{
				content.scale = _sliceSprite == null ? _sprite.scale : _sliceSprite.scale;
			}

			if (!_soundPlayed) 
			{
				JalneRen.SoundPlayer.instance.PlaySound("Button");
				_soundPlayed = true;
			}
		}
		else
		{
			downTime = 0;
			if (_sliceSprite != null)
			{
				_sliceSprite.scale = NMMath.Merge(_sliceSprite.scale, 1, 5 * Time.fixedDeltaTime);
			}
			else
			{
				sprite.scale = NMMath.Merge(sprite.scale, 1, 5 * Time.fixedDeltaTime);
			}

			if (label != null)
			{
				label.scale = _sliceSprite == null ? _sprite.scale : _sliceSprite.scale;
			}
			if (content != null)
			{
				content.scale = _sliceSprite == null ? _sprite.scale : _sliceSprite.scale;
			}
			_soundPlayed = false;
		}
	}

}

public static class FButtonScaleExtensions 
{
	public static FSprite AddBadge(this FButtonScale button, string badgeElementName)
	{
		// Wraps the badge in a spacer that becomes the content, so the badge scales with the
		// button on press.
		FSpacer horizontalSpacer = new FSpacer(FSpacerType.Horizontal, false);
		FSprite badge = new FSprite(badgeElementName);
		button.AddChild(horizontalSpacer);
		horizontalSpacer.AddChild(badge);
		button.content = horizontalSpacer;
		return badge;
	}
}
