/*
 * Adds pooled paint splatters on the back effects layer to the base blast effect. Each ball blast
 * builds one tinted colour, places a centre splatter plus a random ring of smaller ones, then runs
 * the base blast. Update returns splatters flagged obsolete to the pool, and CleanUp returns all
 * of them.
 */
using UnityEngine;

namespace JalneRen
{
    public class ThemeEffectSplatter : ThemeEffect
    {
		private ObjectPool<Splatter> _splatters = new ObjectPool<Splatter>(delegate() {
			return new Splatter("Splatter1");
		}, 10);

		public ThemeEffectSplatter() : base()
		{

		}

		public override void CleanUp()
		{
			base.CleanUp();

			// The loop ends only because PutObject takes the splatter out of objects. Otherwise
			// Count would never drop.
			while (_splatters.objects.Count > 0) {
				Splatter splatter = _splatters.objects[0];
				splatter.RemoveFromContainer();
				_splatters.PutObject(splatter);
			}
		}

		private void AddSplatter(float x, float y, float size, float rotation, float alpha, int type, Color color)
		{
			Splatter splatter = _splatters.GetObject();
			// Splatters come from the pool, so Reset clears what the previous use left before the
			// fields are set again.
			splatter.Reset();

			splatter.x = x;
			splatter.y = y;

			splatter.scale = size;

			splatter.startSize = size;
			// The splatter starts at the given scale and has an end size 20% larger.
			splatter.endSize = size * 1.2f;

			splatter.rotation = rotation;
			splatter.alpha = alpha;
			splatter.type = type;

			splatter.color = color;

			splatter.Update();

			Core.effectsLayerBack.AddChild(splatter);
		}

		private void CreateSplatters(float splatX, float splatY, Color color, float size)
		{
			// Center splatter
			AddSplatter(splatX, splatY, NMRandom.Range(0.25f * size, 0.3f * size), NMRandom.Float(360), 0.7f, NMRandom.Int(2)+3, color);

			// Surrounding splatters
			for (int i = 0, count = 2 + NMRandom.Int(4); i < count; i++) {
				// Ring splatters sit within ±20 × size of the centre, so size 2 gives offsets up
				// to ±40. Their scale, 0.25 to 0.3, does not depend on size.
				AddSplatter(splatX + NMRandom.Range(-20 * size, 20 * size), splatY + NMRandom.Range(-20 * size, 20 * size), NMRandom.Range(0.25f, 0.3f), NMRandom.Float(360), 0.7f, NMRandom.Int(2) + 5, color);
			}
		}

		public override void BallBlastAt(float x, float y, float size)
		{
			Color color = RXColor.GetColorFromHex(0xff5a00);

			switch (NMRandom.Int(4)) {
				// Each case mixes 75% of one theme colour with 25% of the background's bottom
				// colour, so the splatters lean toward the current background.
				case 0: color = Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xff5a00), 0.75f); break;
				case 1: color = Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xca07e8), 0.75f); break;
				case 2: color = Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0x097aff), 0.75f); break;
				case 3: color = Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xffdc03), 0.75f); break;
			}
			CreateSplatters(x, y, color, size);

			base.BallBlastAt(x, y, size);
		}



		public override void Update()
		{
			base.Update();

			// Walks backwards because returning a splatter to the pool removes it from objects,
			// and that would shift the entries not yet visited.
			for (int i = _splatters.objects.Count - 1; i >= 0; i--) {
				Splatter splatter = _splatters.objects[i];

				if (splatter.obsolete) {
					splatter.RemoveFromContainer();
					_splatters.PutObject(splatter);
				}
			}
		}
    }
}
