// Stand-in for the Unity engine's audio. Nothing is heard: clips are silent placeholders with a length, and a
// source plays for that length of real time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1;
		float endTime = -1;

		public void Play() { endTime = Time.unscaledTime + (clip ? clip.length : 0); }
		public bool isPlaying { get { return Time.unscaledTime < endTime; } }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
