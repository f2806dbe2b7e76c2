// Stand-in for the Unity engine: AudioClip and AudioSource (plain; the audio stand-in logs what plays).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal WWW source;
		bool ready;
		public bool isReadyToPlay { get { return ready || source != null && source.isDone; } set { ready = value; } }
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
