/*
 * Base for per-cannon extras: it owns an 8,8 particle system and takes the cannon's front and back
 * layers in Init, and Update advances the particles by the frame time. Cannon.Reset calls Init
 * once, then Start on each Reset and CleanUp before switching, and Cannon writes wheelRotation
 * each frame.
 */
using UnityEngine;

namespace JalneRen
{
    public class CannonEffect
    {
        protected ParticleSystems _particleSystem;
        protected FContainer _frontLayer;
        protected FContainer _backLayer;

        public float wheelRotation;

        public CannonEffect()
        {
            _particleSystem = new ParticleSystems(8, 8);
        }

        public virtual void Init(FContainer frontLayer, FContainer backLayer)
        {
            _frontLayer = frontLayer;
            _backLayer = backLayer;
        }

        public virtual void Start()
        {

        }

        public virtual void CleanUp()
        {

        }

        public virtual void Update()
        {
            _particleSystem.Update(Core.time, 0, 0);
        }
    }
}
