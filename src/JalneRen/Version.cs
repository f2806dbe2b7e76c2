/*
 * Holds the version string and build number as constants.
 */
using UnityEngine;

namespace JalneRen
{
    public class Version
    {
		public const string versionNr = "1.6";
		public const int buildNr = 29;
    }
}
