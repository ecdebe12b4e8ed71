using System;
using System.IO;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the game as a new process would, from a fresh prefs file, and plays it
/// through the host's scenes and commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly StringWriter output = new StringWriter();

	protected GameTest()
	{
		PlayerPrefs.File = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		Time.timeScale = 1;
		Gameplay.IsAChallenge = false;
		Gameplay.ChallengeNumber = 0;
		Gameplay.PowerupSelected = 0;
		Ball.IsGameStarted = false;
		GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED;
		GooglePlayConnection.FailureCode = 0;
		SA_Singleton<GooglePlayManager>.Renew();
		SA_Singleton<AndroidInAppPurchaseManager>.Renew();
		Console.SetOut(output);
	}

	public void Dispose()
	{
		File.Delete(PlayerPrefs.File);
	}

	/// <summary>Carries out the commands and returns what they printed.</summary>
	protected string Run(params string[] lines)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string line in lines)
			Program.Command(line);
		return output.ToString().Substring(from);
	}

	protected static GameObject Find(string name)
	{
		return Engine.Objects.First(o => o.name == name);
	}

	protected static string Text(string name)
	{
		return Find(name).GetComponent<tk2dTextMesh>().text;
	}

	protected static bool Active(string name)
	{
		return Find(name).activeSelf;
	}

	protected static bool Unlocked(string achievement)
	{
		return GooglePlayManager.instance.Unlocked.Contains(achievement);
	}

	/// <summary>Saves what earlier plays left, launches, and waits out the splash.</summary>
	protected string Launch(int coins = 0, int unlocked = 1)
	{
		PlayerPrefs.SetInt("CHALLENGES_UNLOCKED", unlocked);
		PlayerPrefs.SetInt("TOTAL_COINS", coins);
		Program.Launch();
		return Run("wait 10");
	}

	protected void Endless(int coins = 0)
	{
		Launch(coins);
		Run("tap Intro Btn_Endless", "tap Intro SelectTeam DD", "tap Intro SelectCharacters 0", "wait 1");
	}

	protected void ChallengeList(int unlocked, int coins = 0)
	{
		Launch(coins, unlocked);
		Run("tap Intro Btn_Challenges", "tap Intro SelectTeam KK", "tap Intro SelectCharacters 1", "wait 1");
	}

	/// <summary>Opens the challenge and closes its panel, which readies the first ball.</summary>
	protected void Challenge(int number, int unlocked, int coins = 0)
	{
		ChallengeList(unlocked, coins);
		Run("tap Challenge_" + number + " SetThisChallenge", "wait 0.1", "tap Ball ClosePowerupPopup", "wait 0.4", "tap Ball ClosePanel");
	}

	/// <summary>Waits until a ball is bowled.</summary>
	protected void Bowl()
	{
		for (int i = 0; i < 200 && !HOTween.IsTweening(Find("Ball").transform); i++)
			Run("wait 0.05");
	}

	/// <summary>Bowls, swings to frame 8 or 9 (never the random frame 6), hits the marker, and waits
	/// for the shot to land.</summary>
	protected void Score(string marker)
	{
		Bowl();
		Run("touch", "wait 0.21", "hit Bat", "hit " + marker, "wait 1");
	}
}
