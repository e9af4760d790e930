/*
 * Runs slow motion as a coroutine. Time is slowed by slowFactor, held briefly, then eased back
 * toward normal; End then restores the defaults and clears isRunning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class BulletTime 
{
	private static bool _isRunning = false;
	public static bool isRunning
	{
		get { return _isRunning; }
		private set { _isRunning = value; }
	}

	public static float slowFactor = 8f;
	private static float entryTimeScaler = 0.5f;
	private static float exitTimeScaler = 0.5f;
	private static float minimumTimeScaleValue = 0.99f;

	public static IEnumerator BulletTimeCR()
	{
		isRunning = true;
		// With slowFactor 8, the time scale is 0.125 and the physics step is 0.0025, so physics
		// still steps about every 0.02 real seconds.
		Time.timeScale = 1f / slowFactor;
		Time.fixedDeltaTime = 0.02f / slowFactor;
		float startingMaximumDeltaTime = Time.maximumDeltaTime;

		// WaitForSeconds counts scaled time, so 0.5 / 8 here lasts about 0.5 real seconds.
		yield return new WaitForSeconds(entryTimeScaler / slowFactor);

		while (Time.timeScale <= minimumTimeScaleValue)
		{
			Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, (Time.deltaTime) * 50);
			Time.fixedDeltaTime = Time.timeScale / 50;
			
			yield return new WaitForSeconds(exitTimeScaler / slowFactor);
		}
		End();
	}

	/// <summary>
	/// Puts the time scale and physics step back; also for a ram destroyed before its coroutine ends.
	/// </summary>
	public static void End()
	{
		Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02f;
		isRunning = false;
	}
}
