// Stand-in for iTween: MoveTo and AudioTo, run by a component on the tweened object, linear easing only.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable args;
	Vector3 from;
	float fromPitch, fromVolume, elapsed;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	static void Launch(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	// Moves to "position" at "speed" units per second (or over "time"), facing "looktarget", then sends "oncomplete".
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args); }

	// Fades "audiosource" to "pitch" and "volume" over "time", on real time when "ignoretimescale".
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args); }

	void Start()
	{
		from = transform.position;
		if (args["audiosource"] is AudioSource source) { fromPitch = source.pitch; fromVolume = source.volume; }
		if (args["looktarget"] is Vector3 look) transform.rotation = Quaternion.LookRotation(look - transform.position);
	}

	void Update()
	{
		elapsed += true.Equals(args["ignoretimescale"]) ? Time.unscaledDeltaTime : Time.deltaTime;
		float duration = args["time"] is float t ? t : args["position"] is Vector3 to && args["speed"] is float speed ? Vector3.Distance(from, to) / speed : 0;
		float k = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
		if (args["position"] is Vector3 end) transform.position = from + (end - from) * k;
		if (args["audiosource"] is AudioSource source)
		{
			if (args["pitch"] is float pitch) source.pitch = fromPitch + (pitch - fromPitch) * k;
			if (args["volume"] is float volume) source.volume = fromVolume + (volume - fromVolume) * k;
		}
		if (k < 1) return;
		Destroy(this);
		if (args["oncomplete"] is string message) gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
