/*
 * A power-up box that drifts across the screen with a vertical bob, takes hits until its hit
 * points run out, and then bursts open. Reset must run before Update: it sets hit points, a random
 * direction and height, and the Appearing state. Each Update moves the box and advances it from
 * Appearing through Opening to Waiting. Move sets Done once the crossing ends, whether or not the
 * box was opened. Hit lowers hit points, lifts the box slightly and starts a short scale bump.
 */
using UnityEngine;

namespace JalneRen
{
    public class PowerUpContainer : FContainer
    {
        public PowerUpStates powerUpState = PowerUpStates.Appearing;

        /// <summary>
        /// Goes from 0 to 1 over one crossing at 0.2 per unit of Core.time, so a crossing takes 5
        /// units.
        /// </summary>
        float _moveProgress = 0;
        float _startX;
        float _endX;
        long _hitPoints;
        float _baseY;
        float _openProgress;

        FSpacer _powerUpContainer;
        FSprite _rays1;
        FSprite _rays2;
        FSprite _powerUpLeft;
        FSprite _powerUpRight;

        public float containerWidth;
        public float containerHeight;
        public float containerRadius;

        float _bumpSize;
        bool _bumping = false;
        float _bumpProgress = 0;

        public PowerUpContainer()
        {
            _powerUpContainer = new FSpacer(FSpacerType.Horizontal, false);

            _rays1 = new FSprite("Particles/Rays");
            _rays1.color = ThemeManager.instance.unlockEffectColor;
            _rays1.shader = FShader.Additive;
            _rays1.scale = 0.7f;
            _rays1.alpha = 0.5f;
            _powerUpContainer.AddStaticChild(_rays1);

            _rays2 = new FSprite("Particles/Rays");
            _rays2.color = ThemeManager.instance.unlockEffectColor;
            _rays2.shader = FShader.Additive;
            _rays2.scale = 0.7f;
            _rays2.alpha = 0.5f;
            _powerUpContainer.AddStaticChild(_rays2);

            _powerUpLeft = new FSprite("PowerUp_Left");
            _powerUpLeft.scale = 0.35f;
            _powerUpContainer.AddChild(_powerUpLeft);

            _powerUpRight = new FSprite("PowerUp_Right");
            _powerUpRight.scale = 0.35f;
            _powerUpContainer.AddChild(_powerUpRight);

            _powerUpContainer.UpdatePositions();

            // Moves each half's anchor to its top inner corner. The shifts below cancel the anchor
            // change, so the picture stays put but each half now rotates about the point where the
            // two halves meet, like a lid.
            _powerUpLeft.anchorX = 1;
            _powerUpLeft.anchorY = 1;
            _powerUpRight.anchorX = 0;
            _powerUpRight.anchorY = 1;

            _powerUpLeft.x += _powerUpLeft.width * 0.5f;
            _powerUpLeft.y += _powerUpLeft.height * 0.5f;

            _powerUpRight.x -= _powerUpRight.width * 0.5f;
            _powerUpRight.y += _powerUpLeft.height * 0.5f;

            // These are measured after layout, so they cover both halves side by side.
            containerWidth = _powerUpContainer.width;
            containerHeight = _powerUpContainer.height;
            containerRadius = _powerUpContainer.halfWidth;
        }

        public void Reset(long hitPoints)
        {
            _hitPoints = hitPoints;
            // The box starts two sprite widths off the left edge and ends one width off the right.
            // Half the time the ends are swapped, so it travels right to left.
            _startX = -Core.gameHalfWidth - _powerUpLeft.width * 2;
            _endX = Core.gameHalfWidth + _powerUpLeft.width;
            x = _startX;

            if (NMRandom.Int(100) < 50)
            {
                float oldEndX = _endX;
                _endX = _startX;
                _startX = oldEndX;
            }

            // The resting height is between 10% of the game height below centre and 25% above it.
            _baseY = NMRandom.Range(-Core.gameHeight * 0.1f, Core.gameHeight * 0.25f);

            AddChild(_powerUpContainer);

            _bumping = false;
            _bumpProgress = 0;
            // This is a relative growth. For a width of 100 it is 0.02, so the scale peaks at
            // 1.03.
            _bumpSize = 2.0f / containerWidth;

            _powerUpLeft.rotation = 0;
            _powerUpRight.rotation = 0;

            _moveProgress = 0;
            _openProgress = 0;

            powerUpState = PowerUpStates.Appearing;
        }

        public int Hit(int bulletPower)
        {
            long oldHitPoints = _hitPoints;

            // Hit points are clamped at zero. The return value is the damage actually taken: 3 hit
            // points hit with power 5 returns 3.
            if (_hitPoints >= bulletPower)
            {
                _hitPoints -= bulletPower;
            }
            else
            {
                _hitPoints = 0;
            }

            // Each hit lifts the bob baseline a little.
            _baseY += 0.25f;

            // A hit during a running bump does not restart it.
            if (!_bumping)
            {
                _bumping = true;
                _bumpProgress = 0;
            }

            return (int)(oldHitPoints - _hitPoints);
        }

        void Move()
        {
            _moveProgress += Core.time * 0.2f;
            x = NMMath.Lerp(_startX, _endX, _moveProgress);
            // The cosine completes five full cycles over one crossing, with an amplitude of 5.
            y = _baseY + Mathf.Cos(_moveProgress * Mathf.PI * 10) * 5;
            // Done is reached from any state once the crossing ends, so a box that was never
            // opened also finishes.
            if (_moveProgress >= 1)
            {
                powerUpState = PowerUpStates.Done;
            }
        }

        public void Update()
        {

            _rays1.rotation += 20 * Core.time;
            _rays2.rotation -= 50 * Core.time;

            switch (powerUpState)
            {
                case PowerUpStates.Appearing:
                    Move();
                    // This is checked after Move. A hit that empties the box is acted on at the
                    // next Update.
                    if (_hitPoints <= 0)
                    {
                        // The confetti is pushed with a sign that matches the direction of travel.
                        BallBlastGame.instance.AddConfettiOnSpot(x, y, _endX > _startX ? 40 : -40);
                        BallBlastGame.instance.AddPowerUpOnSpot(x, y);
                        powerUpState = PowerUpStates.Opening;
                    }
                    break;
                case PowerUpStates.Opening:
                    Move();
                    _openProgress += Core.time * 1.5f;
                    // The halves swing out to 50 degrees with a bounce. At 1.5 per unit of time,
                    // opening takes about 0.67 units.
                    _powerUpLeft.rotation = NMMath.Lerp_clamp_ease(0, 50, _openProgress, EaseMethods.easeMethodOutBounce);
                    _powerUpRight.rotation = -_powerUpLeft.rotation;
                    if (_openProgress >= 1)
                    {
                        powerUpState = PowerUpStates.Waiting;
                    }
                    break;
                case PowerUpStates.Waiting:
                    Move();
                    break;
            }

            if (_bumping)
            {
                _bumpProgress += Core.time * 10;
                // The scale starts at 1 + 0.5·bumpSize and peaks at 1 + 1.5·bumpSize when progress
                // is 0.5. After 0.1 units of time it snaps back to 1.
                scale = 1.0f + _bumpSize * 0.5f + Mathf.Sin(_bumpProgress * Mathf.PI) * _bumpSize;
                if (_bumpProgress >= 1)
                {
                    scale = 1.0f;
                    _bumping = false;
                    _bumpProgress = 0;
                }
            }
        }
    }
}
