/*
 * Scatters ten faint brick sprites over a staggered brick grid and turns bloom on while active.
 * The bricks are built once, repositioned at random in every Start, and their container is
 * attached in Start and detached in CleanUp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffectNeon : BackgroundEffect
	{
		private FContainer _bricksContainer;
		private List<FSprite> _bricks;
		
		private static float _brickWidth = 20;
		private static float _brickHeight = 10;
		
		private int _bricksWide;
		private int _bricksHigh;
		
		public BackgroundEffectNeon()
		{
		}
		public override void Init(ThemeInfo themeInfo)
		{
			// Grid size in whole bricks, e.g. a 640 by 960 area gives 32 columns and 96 rows.
			_bricksWide = (int)(Core.gameWidth / _brickWidth);
			_bricksHigh = (int)(Core.gameHeight / _brickHeight);
			
			if (_bricks == null)
			{
				_bricks = new List<FSprite>();
				_bricksContainer = new FContainer();
				
				for (int i = 0; i < 10; i++)
				{
					FSprite brick = new FSprite("Blank");
					// Two pixels smaller than a cell leaves a gap between neighbouring bricks.
					brick.width = _brickWidth - 2;
					brick.height = _brickHeight - 2;
					brick.alpha = 0.05f;
					_bricks.Add(brick);
					_bricksContainer.AddChild(brick);
				}
			}
			
			base.Init(themeInfo);
		}
		
		private bool HasBrickOnPos(float x, float y)
		{
			foreach (FSprite brick in _bricks)
			{
				// Compares truncated coordinates; the brick being placed is in the list too, so
				// its old spot also counts as taken.
				if ((int)brick.x == (int)x && (int)brick.y == (int)y)
				{
					return true;
				}
			}
			
			return false;
		}
		
		private void PositionBrick(FSprite brick)
		{
			int brickColumn = (int)NMRandom.Range(-_bricksWide * 0.5f, _bricksWide * 0.5f);
			int brickRow = (int)NMRandom.Range(-_bricksHigh * 0.5f, _bricksHigh * 0.5f);
			
			// Even rows shift half a brick to stagger them; C# % keeps the sign, so -3 % 2 is -1
			// and negative odd rows stay unshifted.
			float newBrickX = brickColumn * _brickWidth + ((brickRow % 2 != 0) ? 0 : _brickWidth * 0.5f);
			float newBrickY = brickRow * _brickHeight;
			
			while (HasBrickOnPos(newBrickX, newBrickY))
			{
				brickColumn = (int)NMRandom.Range(-_bricksWide * 0.5f, _bricksWide * 0.5f);
				brickRow = (int)NMRandom.Range(-_bricksHigh * 0.5f, _bricksHigh * 0.5f);
				
				newBrickX = brickColumn * _brickWidth + ((brickRow % 2 != 0) ? 0 : _brickWidth * 0.5f);
				newBrickY = brickRow * _brickHeight;
			}
			
			brick.x = newBrickX;
			brick.y = newBrickY;
		}
		
		public override void Start()
		{
			for (int i = 0; i < _bricks.Count; i++)
			{
				FSprite brick = _bricks[i];
				PositionBrick(brick);
			}
			
			AddChild(_bricksContainer);
			
			BallBlastMain.instance.SetBloom(true);

			base.Start();
		}
		
		public override void CleanUp()
		{
			_bricksContainer.RemoveFromContainer();

			base.CleanUp();
		}
	}
}
