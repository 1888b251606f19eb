/*
 * Runs each level as one coroutine. It loads the saved level number, waits on static triggers in
 * order (tap-to-start and a start animation for levels above 1, then the first shot), polls the
 * win and lose flags, saves progress, waits for the end animation and the camera transition, and
 * then starts a fresh coroutine for the next level. The triggers are fired by TapToStart,
 * OnBallShot, AnimationStopped and RefreshReady. Analytics events are sent on first launch, at
 * level start and at level end.
 */
using System.Collections;
using GameAnalyticsSDK;
using UnityEngine;

public sealed class Controller : Singleton<Controller>
{
	const string LEVEL_SAVE_ID = "12dxf45rt1zb41juko5m";

	/// <summary>
	/// A value of 0 means the level is not loaded yet; GetLevelInt then reads the saved value, with
	/// 1 as the default.
	/// </summary>
	static int currentLevel;

	const string FIRST_TIME_APP_LAUNCHED_KEY = "52205978059070640263";

	const string LEVEL_FORMATTER = "Level {0}";

	static readonly WaitForTrigger tapToStartTrigger = new WaitForTrigger();
	static readonly WaitForTrigger shotTrigger = new WaitForTrigger();
	static readonly WaitForTrigger transitionTrigger = new WaitForTrigger();
	static readonly WaitForTrigger animationTrigger = new WaitForTrigger();

	bool levelStarted;
	float levelStartedAt;

	/// <summary>
	/// A value of -1 means there is nothing to measure. It is set only on the launch that first
	/// writes the launch key, and reset after the level-2 event so that event is sent once.
	/// </summary>
	float appLaunchedFirstAt = -1f;

	public static int GetLevelInt()
	{
		if (currentLevel == 0)
			currentLevel = Data.LoadInt(LEVEL_SAVE_ID, 1);

		return currentLevel;
	}

	public static float GetLevelFloat()
	{
		return GetLevelInt();
	}

	public override int GetPriority()
	{
		return 1000;
	}

	protected override void OnInitialize()
	{
		StartCoroutine(PlayLevel());
	}

	protected override void Awake()
	{
		base.Awake();

		if (!Data.HasKey(FIRST_TIME_APP_LAUNCHED_KEY))
		{
			//Game:FirstLaunch
			Analytics.SendDesignEvent("Game:FirstLaunch");
			Data.SaveBool(FIRST_TIME_APP_LAUNCHED_KEY, true);
			appLaunchedFirstAt = Time.unscaledTime;
		}
	}

	protected override void OnLevelStarted()
	{
		//Game:Time2Level2
		if(appLaunchedFirstAt >= 0f && currentLevel == 2)
		{
			Analytics.SendDesignEvent("Game:Time2Level2", Time.unscaledTime - appLaunchedFirstAt);
			appLaunchedFirstAt = -1f;
		}

		levelStarted = true;
		levelStartedAt = Time.unscaledTime;
		Analytics.SendProgressionEvent(GAProgressionStatus.Start, string.Format(LEVEL_FORMATTER, currentLevel));
	}

	protected override void OnLevelEnded(bool win)
	{
		// This guard means an end without a start sends nothing, and a second end call for the
		// same level is ignored.
		if (!levelStarted)
			return;

		levelStarted = false;

		if(win)
			Analytics.SendProgressionEvent(GAProgressionStatus.Complete, string.Format(LEVEL_FORMATTER, currentLevel));
		else
			Analytics.SendProgressionEvent(GAProgressionStatus.Fail, string.Format(LEVEL_FORMATTER, currentLevel));

		//Game:PlayedLevel
		Analytics.SendDesignEvent("Game:PlayedLevel", currentLevel);

		//Game:PlayedLevel20+
		if (currentLevel >= 20)
		{
			// The value sent is the number of seconds spent in the level.
			Analytics.SendDesignEvent("Game:PlayedLevel20+", Time.unscaledTime - levelStartedAt);
		}
	}

	protected override void OnBallShot(Vector3 destination, Block target)
	{
		shotTrigger.Trigger();
	}

	static bool lost, won;

	public static void Loses()
	{
		lost = true;
		Device.Vibrate(Parameters.VIBRATION_ON_LOSE, false);
	}

	public static void Wins()
	{
		won = true;
		Device.Vibrate(Parameters.VIBRATION_ON_WIN, true);
	}

	public static bool HasWon()
	{
		return won;
	}

	IEnumerator PlayLevel()
	{
		lost = false;
		won = false;
		
		shotTrigger.Clear();

		Level level = Neuron.GetCurrentLevel();

		// The previous score carries over only when the previous level succeeded; otherwise the
		// level starts at 0.
		if (level != null && level.success)
			level = new Level(GetLevelInt(), level.score);
		else
			level = new Level(GetLevelInt(), 0);

		Neuron.Refresh(level);

		if ((int)level > 1)
		{
			yield return tapToStartTrigger;

			// The second argument uses integer division, so 45 floors gives 45/20+1 = 3.
			Pivot.i.PlayStartAnimation(Tower.GetLimit(), Tower.GetNBOfFloors() / 20 + 1);

			yield return new WaitForSeconds(3.5714285f);
		}

		Neuron.ReadyToStart();

		yield return shotTrigger;

		Neuron.LevelStarted();

		// Polls once per frame until Loses or Wins sets a flag.
		while (!lost && !won)
			yield return null;

		Neuron.LevelEnded(won);

		if (won)
		{
			// The level is advanced and saved only on a win, so a loss replays the same level.
			currentLevel++;

			Data.SaveInt(LEVEL_SAVE_ID, currentLevel);
			Level.CreateNewColorTemplate();
			CenterText.i.Play(2, "positive1", null, AnimationStopped);
		}
		else
		{
			CenterText.i.Play(1, "negative", null, AnimationStopped);
		}

		yield return new WaitForSeconds(2f);

		yield return animationTrigger;

		GameCamera.InitiateTransition();

		yield return transitionTrigger;

		// Each level runs in a new coroutine, and this one ends after starting it.
		StartCoroutine(PlayLevel());
	}

	public static void TapToStart()
	{
		tapToStartTrigger.Trigger();
	}

	public static void AnimationStopped()
	{
		animationTrigger.Trigger();
	}
	
	public static void RefreshReady()
	{
		transitionTrigger.Trigger();	
	}
}
