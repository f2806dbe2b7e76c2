// Stand-in for the standard assets' mobile bloom image effect: holds its settings, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class FastMobileBloom : MonoBehaviour
	{
		public float threshold, intensity, blurSize;
		public int blurIterations;
		public Shader fastBloomShader;
	}
}
