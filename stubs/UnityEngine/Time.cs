// Stand-in for UnityEngine.Time: time advances by a fixed step each frame, so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 0.02f;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static int frameCount { get; private set; }

		internal static float fixedDeltaTime = Step;

		public static float fixedTime { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			deltaTime = Step * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = fixedTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = Step;
		}
	}
}
