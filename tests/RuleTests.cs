/*
 * Checks game rules end to end, one fact per rule. Each test seeds coins, unlocks and mode through
 * a GameTest helper, drives the game with scripted taps, waits, hits and swipes, then reads
 * PlayerPrefs, on-screen texts and object states. Run returns the log text that tests search for
 * billing lines and messages.
 */
using Holoville.HOTween;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, each a path of its own.</summary>
public class RuleTests : GameTest
{
	[Fact]
	public void FirstLaunchDefaultsAreWrittenOnlyOnce()
	{
		// TOTAL_RUNS is set before Launch and must still read 800 afterwards, so launch defaults
		// must not overwrite a key that already exists.
		PlayerPrefs.SetInt("TOTAL_RUNS", 800);
		Launch(coins: 300, unlocked: 4);
		Assert.Equal(new[] { 300, 4, 800 }, new[] { PlayerPrefs.GetInt("TOTAL_COINS"), PlayerPrefs.GetInt("CHALLENGES_UNLOCKED"), PlayerPrefs.GetInt("TOTAL_RUNS") });
	}

	[Fact]
	public void AnUnpaidPurchaseAddsNothing()
	{
		Launch(coins: 30);
		string shown = Run("tap Intro Btn_Store", "wait 0.1", "tap Store PurchaseCoinPack100");
		// The unpaid purchase must leave no message and no coins, both in PlayerPrefs and in
		// CoinsText.
		Assert.Contains("[billing] purchase com.normetix.bcl.coinpack100: unpaid", shown);
		Assert.DoesNotContain("[message]", shown);
		Assert.Equal(30, PlayerPrefs.GetInt("TOTAL_COINS"));
		Assert.Equal("30", Text("CoinsText"));
	}

	[Fact]
	public void APowerupIsRefusedWhenCoinsAreShort()
	{
		Endless(coins: 50);
		Run("tap Ball Chosepowerup1", "tap Ball ClosePowerupPopup", "wait 3");
		// A red channel under 0.5 is how this test tells that the play button is dimmed.
		Assert.True(Find("PlayBtnPowerup").GetComponent<tk2dSprite>().color.r < 0.5f);
		Assert.True(Active("PowerupPopup"));
		Assert.Equal(50, PlayerPrefs.GetInt("TOTAL_COINS"));
		// No tween on the ball transform shows that play did not start after the popup closed.
		Assert.False(HOTween.IsTweening(Find("Ball").transform));
	}

	[Fact]
	public void DoubleScoreDoublesEachHitAndACenturyIsCountedOnce()
	{
		Endless(coins: 100);
		Run("tap Ball Chosepowerup3", "tap Ball ClosePowerupPopup");
		for (int i = 0; i < 9; i++)
			Score("6");
		// With double score, nine sixes give 9 × 6 × 2 = 108.
		Assert.Equal("108", Text("Runs"));
		Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_CENTURIES"));
		Score("1");
		Score("2");
		// Adding a one and a two, doubled, gives 108 + 2 + 4 = 114. TOTAL_CENTURIES stays 1, so
		// passing 100 once counts one century.
		Assert.Equal("114", Text("Runs"));
		Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_CENTURIES"));
		Assert.True(Unlocked("ACHIEVEMENT_ID_FAST_FIFTY") && Unlocked("ACHIEVEMENT_ID_FAST_CENTURY") && Unlocked("ACHIEVEMENT_ID_CENTURY"));
		Assert.False(Unlocked("ACHIEVEMENT_ID_FIVE_CENTURIES"));
		Bowl();
		Run("hit Stumps", "wait 8");
		// The run starts at 100 coins and must end at 20 after the wicket and the wait.
		Assert.Equal(20, PlayerPrefs.GetInt("TOTAL_COINS"));
	}

	[Fact]
	public void TheFreezePowerupDoesNotCountBallsFor30Seconds()
	{
		Endless(coins: 100);
		Run("tap Ball Chosepowerup4", "tap Ball ClosePowerupPopup");
		Score("1");
		Score("1");
		// Two scoring balls while the freeze is active leave Balls at "0".
		Assert.Equal("0", Text("Balls"));
		Run("wait 30");
		Score("1");
		Assert.NotEqual("0", Text("Balls"));
	}

	[Fact]
	public void AFourFailsAChallengeThatForbidsFours()
	{
		Challenge(9, unlocked: 9);
		Score("4");
		Run("wait 3");
		Assert.Equal("Challenge Failed", Text("WinScreenStats_0"));
	}

	[Fact]
	public void AChallengeFailsAtItsBallLimit()
	{
		Challenge(1, unlocked: 1);
		// At 20 seconds the challenge has not ended. By 24.5 seconds it has failed, and
		// CHALLENGES_UNLOCKED stays 1.
		Run("wait 20");
		Assert.False(Active("LoseScreen"));
		Run("wait 4.5");
		Assert.Equal("Challenge Failed", Text("WinScreenStats_0"));
		Assert.Equal(1, PlayerPrefs.GetInt("CHALLENGES_UNLOCKED"));
	}

	[Fact]
	public void ChallengeFivePassesAtItsBallLimit()
	{
		Challenge(5, unlocked: 5);
		Run("wait 24.5");
		Assert.Equal("Challenge Completed", Text("WinScreenStats_0"));
	}

	[Fact]
	public void ChallengeTwentyOneNeedsFiveFoursInARow()
	{
		Challenge(21, unlocked: 21);
		// The 1 breaks the opening pair, so after this sequence the longest streak is four fours
		// and the challenge is still open.
		foreach (string marker in new[] { "4", "4", "1", "4", "4", "4", "4" })
			Score(marker);
		Assert.False(Active("LoseScreen"));
		Score("4");
		Assert.Equal("Challenge Completed", Text("WinScreenStats_0"));
	}

	[Fact]
	public void AChallengePassedBeforePaysNothingMore()
	{
		// With 5 unlocked, passing challenge 2 must add no coins and must not change the unlock
		// count.
		Challenge(2, unlocked: 5);
		Score("6");
		Score("4");
		Run("wait 5");
		Assert.Equal("Challenge Completed", Text("WinScreenStats_0"));
		Assert.Equal(0, PlayerPrefs.GetInt("TOTAL_COINS"));
		Assert.Equal(5, PlayerPrefs.GetInt("CHALLENGES_UNLOCKED"));
	}

	[Fact]
	public void ClosingTheReviveFailsTheChallenge()
	{
		Challenge(3, unlocked: 3, coins: 150);
		Bowl();
		Run("hit Stumps", "wait 3", "tap Ball CloseRevivePopup", "wait 1");
		Assert.Equal("Challenge Failed", Text("WinScreenStats_0"));
		Assert.Equal(150, PlayerPrefs.GetInt("TOTAL_COINS"));
	}

	[Fact]
	public void ChallengeListOpensOnTheLastChallengesPageAndStaysWithinItsPages()
	{
		ChallengeList(unlocked: 12);
		Run("tap Challenge_12 SetThisChallenge", "wait 0.1", "tap Ball GoToIntro", "wait 0.1");
		Transform panel = Find("Panel").transform;
		Assert.Equal(-4f, panel.localPosition.x);
		Run("tap Challenges Btn_NextPage", "wait 0.6", "swipe left", "wait 0.6");
		Assert.False(Active("RightArrow"));
		Run("swipe left", "wait 0.6", "tap Challenges Btn_NextPage", "wait 0.6");
		// Pressing next past the last page must leave the panel at -12 (checked to 3 decimal
		// places).
		Assert.Equal(-12f, panel.localPosition.x, 3);
		Run("tap Challenges Btn_PreviousPage", "wait 0.6", "tap Challenges Btn_PreviousPage", "wait 0.6", "swipe right", "wait 0.6");
		Run("swipe right", "wait 0.6", "tap Challenges Btn_PreviousPage", "wait 0.6");
		// Paging back past the first page stops at 0 and hides the left arrow.
		Assert.Equal(0f, panel.localPosition.x, 3);
		Assert.False(Active("LeftArrow"));
	}
}
