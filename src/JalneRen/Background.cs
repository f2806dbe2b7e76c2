/*
 * Owns the background layer as a singleton container and swaps a per-theme animated effect in and
 * out of it. Init attaches it to the stage and subscribes UpdateColors to theme switches. Each
 * UpdateColors call clears the camera to the theme colour, tears down the current effect and,
 * unless plain backgrounds are on, activates the effect for the active theme. Effects are created
 * once per theme id and cached, so Init runs once per effect while Start and CleanUp run on every
 * activation. Per-frame updates reach the current effect only while the container is on the stage.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace JalneRen
{
	public class Background : FContainer
	{
		private static Background _instance;

		private Camera _camera;
		private BackgroundEffect _currentBackgroundEffect;
		private Dictionary<string, BackgroundEffect> _backgroundEffects = new Dictionary<string, BackgroundEffect>();

		public Background()
		{
		}

		public static Background instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Background();
				}
				return _instance;
			}
		}

		public void Init(FStage stage)
		{
			_camera = Futile.instance.camera;

			stage.AddChild(_instance);

			UpdateColors();

			ThemeManager.instance.ThemeSwitched += UpdateColors;
		}

		public void SwitchToPlainBackground()
		{
			// The flag is global, so later UpdateColors calls also skip creating or starting
			// effects.
			Core.usePlainBackground = true;
			_camera.backgroundColor = ThemeManager.instance.backgroundColor;
			_camera.clearFlags = CameraClearFlags.SolidColor;

			BallBlastMain.instance.SetBloom(false);

			if (_currentBackgroundEffect != null)
			{
				_currentBackgroundEffect.CleanUp();
				_currentBackgroundEffect.RemoveFromContainer();
				_currentBackgroundEffect = null;
			}

			BallBlastGame.instance.SwitchToPlainBackground();
		}

		public void UpdateColors()
		{
			_camera.backgroundColor = ThemeManager.instance.backgroundColor;
			_camera.clearFlags = CameraClearFlags.SolidColor;

			// Bloom is reset on every switch; effects that want it turn it back on in their Start.
			BallBlastMain.instance.SetBloom(false);

			if (_currentBackgroundEffect != null)
			{
				_currentBackgroundEffect.CleanUp();
				_currentBackgroundEffect.RemoveFromContainer();
				_currentBackgroundEffect = null;
			}

			// If not using a plain background, use the appropriate effect
			if (!Core.usePlainBackground)
			{
				ThemeInfo theme = ThemeData.instance.GetActiveThemeInfo();
				if (_backgroundEffects.ContainsKey(theme.themeId))
				{
					_currentBackgroundEffect = _backgroundEffects[theme.themeId];
				}
				else
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					// The class is looked up by name, e.g. theme id Egypt resolves to
					// JalneRen.BackgroundEffectEgypt; a missing class yields null and falls back
					// to the base effect.
					BackgroundEffect effect = assembly.CreateInstance("JalneRen.BackgroundEffect" + theme.themeId) as BackgroundEffect;
					if (effect != null)
					{
						effect.Init(theme);
						_backgroundEffects[theme.themeId] = effect;
						_currentBackgroundEffect = effect;
					}
					else
					{
						BackgroundEffect backgroundEffect = new BackgroundEffect();
						backgroundEffect.Init(theme);
						_backgroundEffects[theme.themeId] = backgroundEffect;
						_currentBackgroundEffect = backgroundEffect;
					}
				}
			}

			if (_currentBackgroundEffect != null)
			{
				AddChild(_currentBackgroundEffect);
				_currentBackgroundEffect.Start();
			}
		}
		
		public override void HandleAddedToStage ()
		{
			base.HandleAddedToStage ();
			
			ListenForUpdate(Update);
		}
		
		public override void HandleRemovedFromStage ()
		{
			RemoveListenForUpdate();
			
			base.HandleRemovedFromStage ();
		}
		
		public void Update()
		{
			if (_currentBackgroundEffect != null)
			{
				_currentBackgroundEffect.Update();
			}
		}
	}
}
