/*
 * A background cloud that drifts right at a random 5 to 15 units per second. Once it has passed
 * the right edge of the game area entirely, it reappears beyond the left edge with a new width,
 * height, scale and speed. It registers for updates when it is added to the stage.
 */
using System;
using UnityEngine;

namespace JalneRen
{
    public class Cloud : FSprite
    {
        private float speedX;

        public Cloud(string elementName) :
            base(elementName)
        {
            this.speedX = NMRandom.Range(5, 15);
            this.scale = NMRandom.Range(0.5f, 1.0f);
        }

        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();

            this.ListenForUpdate(Update);
        }

        public void Update()
        {
            this.x += speedX * Core.time;
            // Waits until the left edge has passed the right border, so the cloud is fully off
            // screen.
            if (this.x - this.width * 0.5f > Core.gameHalfWidth)
            {
                width = NMRandom.Range(50, 100);
                // Restarts fully past the left edge, with up to 50 more units of gap, at a height
                // between minus half of gameHalfHeight and gameHalfHeight.
                this.x = -Core.gameHalfWidth - this.width * 0.5f - NMRandom.Range(0, 50);
                this.y = NMRandom.Range(-Core.gameHalfHeight * 0.5f, Core.gameHalfHeight);
                this.scale = NMRandom.Range(0.5f, 1.0f);
                this.speedX = NMRandom.Range(5, 15);
            }
        }
    }
}
