/*
 * Plain data record for one cannon: sprite names and layout offsets read from the cannon asset,
 * plus the unlock flag and use count that CannonData saves.
 */
using UnityEngine;

namespace JalneRen
{
    public class CannonInfo
    {
        // Variables that are stored as data
        public string cannonId;
        public string cannonElement;
        public string wheelElement;
        public bool rotateWheels;
        public bool unlocked;

        public float shadowWidth, cannonY;
        public float wheelLeftX, wheelRightX, wheelsY;

        public int used;
        
        public CannonInfo()
        {
        }
    }
}
