/*
 * Overlays a dimming full-screen button. Every frame while on stage, it compares each colour
 * string of a SecretPopUp with its last seen value and writes changed valid hex strings into the
 * ThemeManager field of the same name through reflection.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace JalneRen
{
	class ColorInputHelper : FContainer 
	{
		string[] _oldColors;
		SecretPopUp _colorInput;
		FButton _button;

		public ColorInputHelper(SecretPopUp colorInput)
		{
			_colorInput = colorInput;
			// Entries start null, so the first Update treats every non-null colour as changed.
			_oldColors = new string[_colorInput.colorNames.Length];

			_button = new FButton("Blank");
			_button.sprite.alpha = 0.75f;
			_button.sprite.color = Color.black;
			_button.sprite.width = Futile.screen.width;
			_button.sprite.height = Futile.screen.height;
			_button.expansionAmount = Futile.screen.width;
			AddChild(_button);

			BallBlastMain.stageGui.AddChild(this);
		}
		
		public override void HandleAddedToStage()
		{
			base.HandleAddedToStage();
			ListenForUpdate(Update);
		}
		
		public override void HandleRemovedFromStage()
		{
			RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}

		public void Update()
		{
			for (int i = 0; i < _oldColors.Length; i++)
			{
				if (!_colorInput.colors[i].Equals(_oldColors[i]))
				{
					_oldColors[i] = _colorInput.colors[i];
					if (_oldColors[i].Length >= 6)
					{
						int value;
						// The parse only validates that there are at least six hex digits and that
						// they fit in 32 bits; the colour itself comes from HexToColor. When no
						// public field matches, the theme is still refreshed.
						if (Int32.TryParse(_oldColors[i], System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
						{
							FieldInfo field = ThemeManager.instance.GetType().GetField(_colorInput.colorNames[i]);
							if (field != null) {
								field.SetValue(ThemeManager.instance, NMMath.HexToColor(_colorInput.colors[i]));
							}
							ThemeManager.instance.RefreshTheme();
						}
					}
				}
			}
		}

	}
}
