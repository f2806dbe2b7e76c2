/*
 * Base background effect that draws a theme-coloured backdrop and a set of cloud sprites, and
 * provides the Init, Start, CleanUp and Update hooks that theme subclasses override. Clouds are
 * created once in the constructor, but their container is attached to the clouds layer only in
 * Start and detached in CleanUp, so an effect can be stopped and restarted. Start builds a fresh
 * backdrop each time and CleanUp removes it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffect : FContainer
	{
		/// <summary>
		/// Set by Init; Start reads the cloud element from it.
		/// </summary>
		protected ThemeInfo _themeInfo;

		private TiledSprite _tiledBackground;
		private FSprite _stretchedBackground;

		private List<Cloud> _clouds = new List<Cloud>();
		
		// Container for all layers containing clouds
		protected FContainer _cloudsLayer;
		
		// Container for all clouds
		protected FContainer _cloudsContainer;
		
		protected Camera _camera;

		public BackgroundEffect()
		{
			_camera = Futile.instance.camera;
			
			_cloudsLayer = new FContainer();
			AddChild(_cloudsLayer);
			
			// Not added to _cloudsLayer here; Start attaches it only when the theme names a cloud
			// element.
			_cloudsContainer = new FContainer();
			
			// Create cloud sprites and add them to layer
			for (int i = 0; i < 5; i++)
			{
				Cloud cloud = new Cloud("Themes/Cloud");
				cloud.scale = NMRandom.Range(0.5f, 1.0f);
				// Five clouds at scale 0.5 to 1, spread across the full width and from a quarter
				// of the screen below centre up to the top edge.
				cloud.x = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
				cloud.y = NMRandom.Range(-Core.gameHalfHeight * 0.5f, Core.gameHalfHeight);
				cloud.alpha = 0.8f;
				_cloudsContainer.AddChild(cloud);

				_clouds.Add(cloud);
			}
		}

		public virtual void Init(ThemeInfo themeInfo)
		{
			_themeInfo = themeInfo;
		}

		public virtual void Start()
		{
			ThemeInfo themeInfo = ThemeData.instance.GetActiveThemeInfo();
			
			if (themeInfo.backgroundTileElement != null && themeInfo.backgroundTileElement != string.Empty)
			{
				// Create background
				FAtlasElement backgroundTileElement = Futile.atlasManager.GetElementWithName(themeInfo.backgroundTileElement);
				
				// Whole tiles that fit the game area plus one spare on each side; e.g. a 640-wide
				// area with 100-pixel tiles gives 6 + 2 = 8 columns.
				int backgroundHTiles = (int)(Core.gameWidth / backgroundTileElement.sourceRect.width);
				int backgroundVTiles = (int)(Core.gameHeight / backgroundTileElement.sourceRect.height);
				
				// Add padding
				backgroundHTiles += 2;
				backgroundVTiles += 2;
				
				_tiledBackground = new TiledSprite(themeInfo.backgroundTileElement, backgroundHTiles, backgroundVTiles);
				_tiledBackground.color = ThemeManager.instance.backgroundColor;
				AddChild(_tiledBackground);
				// MoveToBack keeps the backdrop behind the clouds layer and anything a subclass
				// has already added.
				_tiledBackground.MoveToBack();
			}
			else if (themeInfo.backgroundStretchedElement != null && themeInfo.backgroundStretchedElement != string.Empty)
			{
				_stretchedBackground = new FSprite(themeInfo.backgroundStretchedElement);
				// Stretched 5% past the game area; a tiled element takes precedence when a theme
				// sets both.
				_stretchedBackground.width = Core.gameWidth * 1.05f;
				_stretchedBackground.height = Core.gameHeight * 1.05f;
				_stretchedBackground.color = ThemeManager.instance.backgroundColor;
				AddChild(_stretchedBackground);
				_stretchedBackground.MoveToBack();
			}
			
			// Check for cloud element in theme, if found update sprites
			if (_themeInfo.cloudElement != string.Empty)
			{
				foreach (Cloud cloud in _clouds)
				{
					cloud.SetElementByName(_themeInfo.cloudElement);
				}
				_cloudsLayer.AddChild(_cloudsContainer);
			}
		}

		public virtual void CleanUp()
		{
			if (_tiledBackground != null)
			{
				_tiledBackground.RemoveFromContainer();
				_tiledBackground = null;
			}

			if (_stretchedBackground != null)
			{
				_stretchedBackground.RemoveFromContainer();
				_stretchedBackground = null;
			}

			_cloudsContainer.RemoveFromContainer();
		}

		public virtual void Update()
		{
		}
	}
}
