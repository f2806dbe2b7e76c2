/*
 * A selection tile for one cannon: a faint backdrop plus a double-size Cannon in preview mode,
 * darkened while the cannon is locked. Unlock resets the preview to full colour and calls BeHappy.
 * BeHappy spawns two counter-rotating ray sprites and 20 star particles and starts a one-second
 * wobble and scale pulse. HandleUpdate plays the pulse and then restores the scale and rotation.
 */
using System;
using UnityEngine;

namespace JalneRen
{
    public class CannonView : FSpacer
    {
        public string cannonId;

        private Cannon _cannon;
        public bool unlocked = true;

        private bool _beHappy;
        private float _happyProgress;

        private float _baseScale;

        public CannonView(string cannonId) :
            base(FSpacerType.Horizontal, false)
        {
            this.cannonId = cannonId;

            FSprite bg = new FSprite("Themes/Previews/Theme_Preview");
            bg.color = Color.black;
            bg.alpha = 0.1f;
            this.AddChild(bg);

            this.UpdatePositions();

            // For an unknown id no Cannon is made, and unlocked stays true.
            CannonInfo cannonInfo = CannonData.instance.GetCannonInfo(cannonId);
            if (cannonInfo != null)
            {
                _cannon = new Cannon();
				_cannon.scale = 2;
                _cannon.Reset(cannonInfo);               
                _cannon.SetToPreviewMode(!cannonInfo.unlocked);
                this.AddStaticChild(_cannon);
                if (!cannonInfo.unlocked)
                {
                    unlocked = false;
                }
            }
        }

        public void Unlock()
		{
            CannonInfo cannonInfo = CannonData.instance.GetCannonInfo(cannonId);
			if (cannonInfo != null)
			{
                _cannon.Reset(cannonInfo);
                _cannon.SetToPreviewMode(false);

                unlocked = true;
                BeHappy();
			}
		}

        public void BeHappy()
        {
            // The scale at this moment is stored so the pulse can return to it when it ends.
            _baseScale = _cannon.scale;

            _beHappy = true;
            _happyProgress = 0;

            for (int i = 0; i < 2; ++i)
            {
                FSprite ray = new FSprite("Particles/Rays");
                this.AddChild(ray);
                ray.shader = FShader.Additive;
                ray.alpha = 0;
                ray.scale = 1.5f;
                ray.MoveToBack();

                // Each ray fades in to half alpha over 0.3 s and turns 90 degrees over 2 s, the
                // two in opposite directions. From 1.5 s it fades out over 0.3 s and is removed
                // when done.
                Go.to(ray, 0.3f, new TweenConfig().floatProp("alpha", 0.5f));

                float startRotation = ray.rotation = NMRandom.Float(360);
                Go.to(ray, 2, new TweenConfig().floatProp("rotation", startRotation + (i == 0 ? 90 : -90)));

                Go.to(ray, 0.3f, new TweenConfig().setDelay(1.5f).floatProp("alpha", 0).removeWhenComplete());
            }

            for (int i = 0; i < 20; ++i)
            {
                GravitySprite star = new GravitySprite("Star");
                star.x = 0;
                star.y = 0;

                float angle = NMRandom.Float(Mathf.PI * 2.0f);
                // 15 of the 20 stars get an angle in [0, π), which throws them into the upper
                // half; the other 5 may go any way. Distances run from 100 to 400, with the
                // vertical part stretched by 1.25.
                if (i < 15)
                {
                    angle = NMRandom.Float(Mathf.PI);
                }
                float dist = NMRandom.Range(100, 400);

                star.Move(Mathf.Cos(angle) * dist, Mathf.Sin(angle) * dist * 1.25f, NMRandom.Range(-100, 100), NMRandom.Range(0.0f, 0.1f));
                this.AddChild(star);
                star.MoveBehindOtherNode(this);
            }
        }

        public void UpdateColors()
        {

        }

        public override void HandleUpdate()
        {
            base.HandleUpdate();

            if (_beHappy)
            {
                _happyProgress += Core.time;

                // Wobbles ±10 degrees with a 0.5 s period, while the scale eases toward 2.35 along
                // C_curve. After 1 s both go back to their rest values.
                _cannon.rotation = Mathf.Sin(_happyProgress * Mathf.PI * 4.0f) * 10.0f;
                _cannon.scale = NMMath.Lerp_clamp_ease(_baseScale, 2.35f, NMMath.C_curve(_happyProgress), EaseMethods.easeMethodInOutBack);

                if (_happyProgress >= 1.0f)
                {
                    _cannon.scale = _baseScale;
                    _cannon.rotation = 0.0f;
                    _beHappy = false;
                }
            }
        }
    }
}
