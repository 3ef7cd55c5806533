/*
 * Measures frame and fixed-step intervals with Time.realtimeSinceStartup, so DeltaTime and
 * FixedDeltaTime ignore Time.timeScale. Both are read through the singleton instance.
 */
using UnityEngine;

public class RealTime : ComponentSingleton<RealTime>
{
	float deltaTime;
	float fixedDeltaTime;
	float lasttimeSinceStartup;
	float lastFixedtimeSinceStartup;

	public static float DeltaTime { get { return Instance.deltaTime; } }
	public static float FixedDeltaTime { get { return Instance.fixedDeltaTime; } }

	protected override void OnAwake()
	{
		lasttimeSinceStartup = Time.realtimeSinceStartup;
		lastFixedtimeSinceStartup = Time.realtimeSinceStartup;
		DontDestroyOnLoad();
	}

	void Update()
	{
        deltaTime = Time.realtimeSinceStartup - lasttimeSinceStartup;
        lasttimeSinceStartup = Time.realtimeSinceStartup;
    }

	void FixedUpdate()
	{
		// When several fixed steps run in one frame, every step after the first measures almost
		// zero.
		fixedDeltaTime = Time.realtimeSinceStartup - lastFixedtimeSinceStartup;
        lastFixedtimeSinceStartup = Time.realtimeSinceStartup;
    }
}
