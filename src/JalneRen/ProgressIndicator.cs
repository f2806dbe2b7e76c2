/*
 * A full-screen busy overlay: a translucent black button that covers the screen, with a spinning
 * sprite on top. Both fade with the container's own alpha, which starts at 0, so the overlay is
 * hidden until a caller raises it. It spins only while on stage.
 */
using UnityEngine;

namespace JalneRen
{
    public class ProgressIndicator : FContainer
    {
        FButton _button;
        FSprite _progressIndicator;
        float _progressIndicatorProgress = 0;

        public ProgressIndicator()
        {
            _button = new FButton("Blank");
            _button.sprite.alpha = 0.75f;
            _button.sprite.color = Color.black;
            _button.sprite.width = Futile.screen.width;
            _button.sprite.height = Futile.screen.height;
            // Widens the button's touch area by a screen width, so touches anywhere land on the
            // overlay.
            _button.expansionAmount = Futile.screen.width;
            AddChild(_button);

            _progressIndicator = new FSprite("Progress");
            AddChild(_progressIndicator);

            alpha = 0;
        }

        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();
            ListenForUpdate(Update);
        }

        public override void HandleRemovedFromStage()
        {
            RemoveListenForUpdate();
            base.HandleRemovedFromStage();
        }

        public void Update()
        {
            // The dimming scales with the container alpha and never goes above 0.75.
            _button.alpha = 0.75f * alpha;
            _progressIndicator.alpha = alpha;
            // The sprite spins at 100 degrees per unit of Core.time.
            _progressIndicatorProgress += Core.time * 100;
            _progressIndicator.rotation = _progressIndicatorProgress;
        }
    }
}
