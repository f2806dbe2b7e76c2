/*
 * Sprite that pulses its scale between 1.00 and 1.04 while on stage, with a phase that advances 8
 * radians per second, giving a cycle of about 0.79 s. Its update hook is added on stage entry and
 * removed on exit.
 */
using UnityEngine;

namespace JalneRen
{
    public class Selector : FSprite
    {
        private float _progress;

        public Selector() : base("Theme_Select")
        {
        }

        public override void HandleAddedToStage()
        {
            ListenForUpdate(Update);
            base.HandleAddedToStage();
        }

        public override void HandleRemovedFromStage()
        {
            RemoveListenForUpdate();
            base.HandleRemovedFromStage();
        }

        public void Update()
        {
            _progress += Core.time * 8f;
            scale = 1.02f + Mathf.Sin(_progress) * 0.02f;
        }
    }
}
