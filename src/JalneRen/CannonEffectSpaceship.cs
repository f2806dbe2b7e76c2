/*
 * Adds two engine particle emitters at (-5, 1.5) and (5, 1.5) in the back layer, so the trails
 * draw behind the ship. Start creates new emitters on every call, and CleanUp kills both and
 * flushes the system. A Start without a CleanUp in between would leave the older emitters running.
 */
using UnityEngine;

namespace JalneRen
{
    public class CannonEffectSpaceship : CannonEffect
    {
        private ParticleEmitter _leftEmitter;
        private ParticleEmitter _rightEmitter;

        public CannonEffectSpaceship()
            : base()
        {

        }

        public override void Start()
        {
            base.Start();

            _leftEmitter = _particleSystem.AddParticleEmitter("Cannons/Space/Bullet", _backLayer);
            Effects.InitEmitter_Spaceship_Engine(_leftEmitter, new Vector2(-5, 1.5f), Color.white);

            _rightEmitter = _particleSystem.AddParticleEmitter("Cannons/Space/Bullet", _backLayer);
            Effects.InitEmitter_Spaceship_Engine(_rightEmitter, new Vector2(5, 1.5f), Color.white);
        }

        public override void CleanUp()
        {
            _particleSystem.KillEmitter(_leftEmitter);
            _particleSystem.KillEmitter(_rightEmitter);
            _particleSystem.Flush();

            base.CleanUp();
        }
    }
}
