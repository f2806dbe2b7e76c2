/*
 * Draws a tank tread: 20 small dots move around a loop of two 14.5-unit straights joined by half
 * circles of radius 4.25, driven by the wheelRotation that Cannon writes. Init builds the dots
 * once, Start adds them to the back layer and CleanUp removes them, so every Reset reuses the same
 * sprites.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
    public class CannonEffectTank : CannonEffect
    {
        private List<FSprite> _dots;

        private float _radius;
        private float _distance;
        private float _halfCircle;
        private float _totalLength;
        private float _offsetY;

        private float _offset;

        public CannonEffectTank()
            : base()
        {

        }

        public override void Init(FContainer frontLayer, FContainer backLayer)
        {
            base.Init(frontLayer, backLayer);

            _radius = 4.25f;
            _distance = 14.5f;
            _halfCircle = Mathf.PI * _radius;
            // Loop length 2·π·4.25 + 2·14.5 ≈ 26.70 + 29 = 55.70, which gives the 20 dots a
            // spacing of about 2.785.
            _totalLength = 2.0f * _halfCircle + _distance * 2.0f;
            _offsetY = -0.5f;

            _dots = new List<FSprite>();
            for (int i = 0; i < 20; ++i)
            {
                FSprite dot = new FSprite("Blank");
                dot.scale = 0.45f;
                dot.color = RXColor.GetColorFromHex(0x2f2916);
                _dots.Add(dot);
            }
        }

        public override void Start()
        {
            foreach (FSprite dot in _dots)
            {
                _backLayer.AddChild(dot);
            }
            base.Start();
        }

        public override void CleanUp()
        {
            foreach (FSprite dot in _dots)
            {
                dot.RemoveFromContainer();
            }
            base.CleanUp();
        }

        /// <summary>
        /// The distance is reduced by RXMath.Mod with the loop length, then a segment is chosen:
        /// the bottom straight left to right, the right arc going up, the top straight right to
        /// left, then the left arc going down. For example, dist 20 lies 5.5 into the right arc, so
        /// f ≈ 1.5π + 0.412π ≈ 344°, which places the dot near (11.34, -1.67).
        /// </summary>
        private void positionDot(FSprite dot, float dist)
        {
            dist = RXMath.Mod(dist, _totalLength);

            if (dist < _distance)
            {
                dot.x = -_distance * 0.5f + dist;
                dot.y = -_radius + _offsetY;
                dot.rotation = 0;
            }
            else if (dist < _distance + _halfCircle)
            {
                dist -= _distance;

                float f = dist / _halfCircle;
                // Starting at 1.5π puts the arc's first point straight below the right end, where
                // the bottom straight ends (y = -4.25 - 0.5).
                f = Mathf.PI * 1.5f + Mathf.PI * f;
                dot.x = _distance * 0.5f + Mathf.Cos(f) * _radius;
                dot.y = Mathf.Sin(f) * _radius + _offsetY;
                dot.rotation = 180.0f - NMMath.RadiansToDegrees(f);
            }
            else if (dist < _distance + _halfCircle + _distance)
            {
                dist -= _distance + _halfCircle;
                dot.x = _distance * 0.5f - dist;
                dot.y = _radius + _offsetY;
            }
            else
            {
                dist -= _distance + _halfCircle + _distance;

                float f = dist / _halfCircle;
                // Starting at 0.5π puts this arc's first point straight above the left end, where
                // the top straight ends.
                f = Mathf.PI * 0.5f + Mathf.PI * f;
                dot.x = -_distance * 0.5f + Mathf.Cos(f) * _radius;
                dot.y = Mathf.Sin(f) * _radius + _offsetY;
                dot.rotation = 180.0f - NMMath.RadiansToDegrees(f);
            }
        }

        public override void Update()
        {
            // Moving right makes wheelRotation positive and shifts every dot backward along the
            // loop; a wheelRotation of 150 gives an offset of about -11.23.
            _offset = -this.wheelRotation / _halfCircle;
            float space = _totalLength / _dots.Count;
            for (int i = 0; i < _dots.Count; ++i)
            {               
                positionDot(_dots[i], i * space + _offset);           
            }

            base.Update();
        }
    }
}
