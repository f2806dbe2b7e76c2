/*
 * Plays a shine as a looping sprite flipbook: the frames are stepped every 0.02 time units while
 * on stage, and each full pass ends on an empty frame followed by a random pause of 0.5 to 1.
 */
using System.Collections.Generic;

namespace JalneRen
{
    public class ButtonShineAnimation : FSprite
    {
        /// <summary>
        /// Shared by all instances and filled only by the first one, so later instances play the
        /// first instance's frames. Index 0 is the empty frame, and the named frames follow it.
        /// </summary>
        private static List<FAtlasElement> _elements = new List<FAtlasElement>();

        private int _currentFrame = 0;
        private float _timer = 0;

        private float _delay;

        public ButtonShineAnimation(string elementName, int nrOfElements) : base(elementName + "0")
        {
            if (_elements.Count == 0)
            {
                _elements.Add(Futile.atlasManager.GetElementWithName("Empty"));

                for (int i = 0; i < nrOfElements; i++)
                {
                    FAtlasElement element = Futile.atlasManager.GetElementWithName("" + elementName + i);

                    _elements.Add(element);
                }
            }

            alpha = 0.75f;
        }

        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();

            // Animates only while on stage. The listener is removed when the button leaves the
            // stage.
            ListenForUpdate(UpdateAnimation);
        }

        public override void HandleRemovedFromStage()
        {
            RemoveListenForUpdate();

            base.HandleRemovedFromStage();
        }

        public void UpdateAnimation()
        {
            _delay -= Core.time;

            if (_delay > 0)
                return;

            _timer -= Core.time;

            if (_timer <= 0)
            {
                // Wrapping to frame 0 shows the empty frame. With 4 named frames the count is 5,
                // so the frame after 4 is 0.
                _currentFrame = (_currentFrame + 1) % _elements.Count;

                element = _elements[_currentFrame];

                _timer = 0.02f;

                if (_currentFrame == 0)
                {
                    _delay = NMRandom.Range(0.5f, 1);
                }
            }
        }
    }
}
