/*
 * Frames the screen with swaying leaves and a slowly rocking light shaft hanging from the top
 * edge. Leaf sprites get a base rotation and random phase in Init, are added to the container in
 * Start and removed in CleanUp. Three parallel lists keep each leaf's sprite, base angle and phase
 * at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalneRen
{
	public class BackgroundEffectJungle : BackgroundEffect
	{
		private FSprite _lightShaft;
		private float _lightShaftProgress = 0.0f;
		private Color leafColor1 = RXColor.GetColorFromHex(0x071F30);
		private Color leafColor2 = RXColor.GetColorFromHex(0x092C14);

		private List<FSprite> _leafs = new List<FSprite>();
		private List<float> _leafBaseRotation = new List<float>();
		private List<float> _leafRotationProgress = new List<float>();

		public BackgroundEffectJungle()
		{
		}

		public override void Init(ThemeInfo themeInfo)
		{
			_lightShaft = new FSprite("Light_Shaft");
			AddChild(_lightShaft);

			// Left and right leafs
			int leafGroups = 4;
			// For a height of 800, groupHeight is 80, so the leaf pairs sit near y 0, 80, 160 and
			// 240, each jittered by up to 24.
			float groupHeight = Core.gameHeight * 0.4f / leafGroups;
			for (int i = 0; i < leafGroups; i++)
			{
				AddLeaf(-Core.gameHalfWidth + NMRandom.Range(0, 20), i * groupHeight + NMRandom.Range(-groupHeight * 0.3f, groupHeight * 0.3f), leafColor1, 90 + NMRandom.Range(-20, 20), "Leaf");
				AddLeaf(Core.gameHalfWidth + NMRandom.Range(-20, 0), i * groupHeight + NMRandom.Range(-groupHeight * 0.3f, groupHeight * 0.3f), leafColor1, -90 + NMRandom.Range(-20, 20), "Leaf");
			}

			// Upper corner leafs
			AddLeaf(-Core.gameHalfWidth + 10, Core.gameHalfHeight + 10, leafColor2, 180, "Leaf2");
			AddLeaf(Core.gameHalfWidth - 5, Core.gameHalfHeight, leafColor2, -34, "Leaf2");
			AddLeaf(0, Core.gameHalfHeight + 20, leafColor2, -10, "Leaf2");
			
			base.Init(themeInfo);
		}

		private void AddLeaf(float leafX, float leafY, Color color, float rotation, string elementName)
		{
			FSprite leaf = new FSprite(elementName);
			leaf.x = leafX;
			leaf.y = leafY;
			leaf.color = color;
			leaf.rotation = rotation;
			_leafs.Add(leaf);
			_leafBaseRotation.Add(rotation);
			_leafRotationProgress.Add(NMRandom.Float(2 * Mathf.PI));
		}

		public override void Start()
		{
			_lightShaft.scale = 2.0f;
			_lightShaft.anchorY = 1.0f;
			// With anchorY 1 the shaft hangs from its top edge just above the screen top, so the
			// rotation in Update swings it like a pendulum.
			_lightShaft.y = Core.gameHalfHeight + 5.0f;

			foreach (FSprite leaf in _leafs)
			{
				AddChild(leaf);
			}

			base.Start();
		}

		public override void CleanUp()
		{
			foreach (FSprite leaf in _leafs)
			{
				leaf.RemoveFromContainer();
			}
			
			base.CleanUp();
		}

		public override void Update()
		{
			_lightShaftProgress += Core.time * 0.25f;
			_lightShaft.rotation = Mathf.Cos(_lightShaftProgress) * 3.0f;

			for (int i = 0; i < _leafs.Count; i++)
			{
				_leafRotationProgress[i] += Core.time * 0.5f;

				FSprite leaf = _leafs[i];
				// Each leaf sways 5 degrees either side of its base angle at its own phase; the
				// light shaft above swings 3 degrees either side.
				leaf.rotation = _leafBaseRotation[i] + Mathf.Cos(_leafRotationProgress[i]) * 5.0f;
			}
			
			base.Update();
		}
	}
}
