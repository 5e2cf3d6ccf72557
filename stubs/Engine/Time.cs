// Stand-in for the Unity engine's Time: scaled and unscaled clocks advanced by the player loop.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1;
		public static float timeSinceLevelLoad { get { return time - levelLoad; } }
		internal static float levelLoad, unscaledTime, unscaledDeltaTime;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = levelLoad = unscaledTime = unscaledDeltaTime = 0;
			timeScale = 1;
		}
	}
}
