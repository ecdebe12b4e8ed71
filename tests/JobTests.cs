/*
 * Plays the game end to end through GameTest's helpers, one fact for each job the game does, from
 * launch and splash through sign-in, quitting, picking players, back navigation, the store, the
 * challenge list, power-ups, bowling, pausing, scoring, reviving, finishing a challenge and game
 * over. Each fact first seeds prefs or stub flags, then drives commands with Run, then checks
 * object state, saved prefs and the lines the stubs printed. The waits advance game time, so their
 * lengths decide which step of a slide, fade or delay a check sees.
 */
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using Xunit;

/// <summary>One test a job, played as a player would.</summary>
public class JobTests : GameTest
{
	[Fact]
	public void LaunchSavesDefaultsFadesThroughTheLogosAndOpensTheIntro()
	{
		// This calls Program.Launch directly rather than the Launch helper, so no prefs are seeded
		// and the defaults must come from the game itself.
		Program.Launch();
		Assert.Contains("[screen] immersive mode", Run("wait 1"));
		Assert.True(Active("NormetixLogo"));
		Assert.False(Active("SoltemexLogo"));
		Run("wait 3");
		Assert.False(Active("NormetixLogo"));
		Assert.True(Active("SoltemexLogo"));
		// The interstitial line must come just before the scene line, so the ad is shown as the
		// intro loads, ten seconds in.
		Assert.Contains("[ads] interstitial shown\nscene 02_Intro_Screen", Run("wait 6"));
		Assert.Equal(1, PlayerPrefs.GetInt("CHALLENGES_UNLOCKED"));
		Assert.All(new[] { "TOTAL_COINS", "TOTAL_CENTURIES", "TOTAL_RUNS", "TOTAL_SIXES", "TOTAL_FOURS" }, key => Assert.True(PlayerPrefs.HasKey(key)));
	}

	[Fact]
	public void IntroShowsCoinsConsumesUnfinishedPurchasesAndResendsAchievementsOnSignIn()
	{
		PlayerPrefs.SetInt("TOTAL_RUNS", 1200);
		// An owned coin pack at launch stands for an unfinished purchase, which the intro must
		// consume.
		AndroidInAppPurchaseManager.instance.inventory.Owned.Add("com.normetix.bcl.coinpack500");
		string shown = Launch(coins: 70) + Run("wait 2");
		Assert.Equal("70", Text("Coins_text"));
		Assert.True(Find("Fade").GetComponent<tk2dSprite>().color.a < 0.05f);
		Assert.Contains("[billing] consume com.normetix.bcl.coinpack500\n", shown);
		Assert.Contains("[play] connect: signed in", shown);
		// With 1200 saved runs, sign-in unlocks the first id but not the second.
		Assert.True(Unlocked("CgkIid_U6e0XEAIQBw"));
		Assert.False(Unlocked("CgkIid_U6e0XEAIQCA"));
	}

	[Fact]
	public void EscapeAsksToQuitAndOnlyYesQuits()
	{
		Launch();
		Assert.Contains("[dialog] Do you want to quit ?", Run("key Escape"));
		// While the quit dialog is open, a second Escape prints no new dialog.
		Assert.DoesNotContain("[dialog] Do", Run("key Escape"));
		Run("dialog no");
		Assert.False(Engine.HasQuit);
		Assert.Contains("[dialog] Do you want to quit ?", Run("key Escape"));
		Assert.Contains("quit", Run("dialog yes"));
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void EndlessPlayOpensGameplayWithTheChosenPlayer()
	{
		Launch();
		Run("tap Intro Btn_Endless", "tap Intro SelectTeam DD");
		// Team DD has three players, so all three names fill and PlayerSelect3 shows;
		// SelectCharacters 2 picks the third player, Chetan.
		Assert.Equal(new[] { "Ajay", "Bimal", "Chetan" }, new[] { 0, 1, 2 }.Select(i => Text("PlayerSelectName_" + i)));
		Assert.True(Active("PlayerSelect3"));
		Assert.Contains("scene 04_Gameplay", Run("tap Intro SelectCharacters 2", "wait 1"));
		Assert.False(Gameplay.IsAChallenge);
		Assert.Equal("Chetan_1", Find("Player").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("Chetan", Text("PlayerName"));
	}

	[Fact]
	public void ChallengePlayGoesThroughTheChallengeList()
	{
		Launch();
		Run("tap Intro Btn_Challenges", "tap Intro SelectTeam KK");
		// KK has only two players, so PlayerSelect3 stays hidden and index 1 is Eshan.
		Assert.False(Active("PlayerSelect3"));
		Assert.Equal("Eshan", Text("PlayerSelectName_1"));
		Assert.Contains("scene 03_Challenges_Screen", Run("tap Intro SelectCharacters 1"));
		Assert.True(Gameplay.IsAChallenge);
		Assert.Equal("Eshan", Intro_Screen.SelectedPlayerName);
	}

	[Fact]
	public void BackStepsFromPlayersToTeamsToMenu()
	{
		Launch();
		Transform pages = Find("BuildTeam").transform;
		Run("tap Intro Btn_Endless", "wait 1.1", "tap Intro SelectTeam DD", "wait 1.1");
		// The pages slide 4 units per step: 0 on the menu, -4 on teams, -8 on players. Each wait
		// of 1.1 lets a slide finish before its check.
		Assert.Equal(-8f, pages.localPosition.x, 3);
		Run("tap Intro BackBtnPressed", "wait 1.1");
		Assert.Equal(-4f, pages.localPosition.x, 3);
		Assert.True(Active("BackBtn"));
		Run("tap Intro BackBtnPressed", "wait 1");
		Assert.Equal(0f, pages.localPosition.x, 3);
		Assert.False(Active("BackBtn"));
		Assert.Equal(0f, Find("BG1").GetComponent<tk2dSprite>().color.a);
	}

	[Fact]
	public void AchievementAndLeaderboardButtonsSignInFirst()
	{
		GooglePlayConnection.FailureCode = 7;
		// Sign-in fails at launch with code 7, so the first achievements tap connects instead of
		// showing the list, and the second tap shows it.
		Assert.Contains("Cnnection failed with code: 7", Launch());
		GooglePlayConnection.FailureCode = 0;
		Assert.Contains("[play] connect: signed in", Run("tap Intro Btn_Achievement"));
		Assert.Contains("[play] achievements shown", Run("tap Intro Btn_Achievement"));
		Assert.Contains("[play] leaderboard CgkIid_U6e0XEAIQAg shown", Run("tap Intro Btn_Leaderboard"));
	}

	[Fact]
	public void StoreAddsPaidCoinPacksAndGoesBack()
	{
		Launch(coins: 30);
		Run("tap Intro Btn_Store", "wait 0.1");
		Assert.Equal("30", Text("CoinsText"));
		AndroidInAppPurchaseManager.instance.PurchasesPaid = true;
		string shown = Run("tap Store PurchaseCoinPack250");
		Assert.Contains("[billing] consume com.normetix.bcl.coinpack250\n", shown);
		Assert.Contains("[message] Purchase Complete: Coins added", shown);
		// A paid purchase adds 250 to the 30 saved coins, giving 280; the pack is then consumed so
		// it can be bought again.
		Assert.Equal(280, PlayerPrefs.GetInt("TOTAL_COINS"));
		Assert.Equal("280", Text("CoinsBText"));
		Assert.Contains("scene 02_Intro_Screen", Run("tap Store Btn_Back"));
		Run("tap Intro Btn_Endless", "tap Intro SelectTeam DD", "tap Intro SelectCharacters 0", "wait 1");
		Assert.Contains("scene 05_Store", Run("tap Ball Btn_Store"));
	}

	[Fact]
	public void ChallengeListUnlocksPagesAndOpensAnUnlockedChallenge()
	{
		ChallengeList(unlocked: 3);
		// With 3 unlocked, Challenge_3 is enabled and its lock hidden, while Challenge_4 stays
		// locked and refuses the tap.
		Assert.True(Find("Challenge_3").GetComponent<tk2dButton>().enabled);
		Assert.False(Active("LockIcon_3"));
		Assert.True(Active("LockIcon_4"));
		Assert.Contains("Challenge_4 is disabled", Run("tap Challenge_4 SetThisChallenge"));
		Run("tap Challenges Btn_NextPage", "wait 0.6");
		// Each page of the challenge list is 4 units wide; a right swipe goes back a page, like
		// the left arrow.
		Assert.Equal(-4f, Find("Panel").transform.localPosition.x, 3);
		Assert.True(Active("LeftArrow"));
		Run("swipe right", "wait 0.6");
		Assert.Equal(0f, Find("Panel").transform.localPosition.x, 3);
		Assert.False(Active("LeftArrow"));
		Assert.Contains("scene 02_Intro_Screen", Run("tap Challenges Btn_Back"));
		Run("tap Intro Btn_Challenges", "tap Intro SelectTeam KK", "tap Intro SelectCharacters 0", "wait 0.1");
		Assert.Contains("scene 04_Gameplay", Run("tap Challenge_2 SetThisChallenge"));
		// The goals match row 1 of Targets in Scenes: 6 balls, 10 runs, no fours or sixes.
		Assert.Equal(new[] { 2, 6, 10, 0, 0 }, new[] { Gameplay.ChallengeNumber, Gameplay.NoOfBalls, Gameplay.NoOfRuns, Gameplay.NoOfFours, Gameplay.NoOfSixs });
	}

	[Fact]
	public void PowerupsAreChosenSwitchedDeselectedAndPaidFor()
	{
		Endless(coins: 150);
		Run("tap Ball Chosepowerup1");
		Assert.Equal("Not Out for 10 Balls", Text("PowerupDetails"));
		// Picking a second power-up switches to it, DeselectPoperup clears it, and tapping the
		// same power-up twice deselects it.
		Run("tap Ball Chosepowerup4", "tap Ball DeselectPoperup");
		Assert.Equal(0, Gameplay.PowerupSelected);
		Run("tap Ball Chosepowerup2", "tap Ball Chosepowerup2");
		Assert.Equal(0, Gameplay.PowerupSelected);
		Assert.Equal("", Text("PowerupDetails"));
		Run("tap Ball Chosepowerup2", "tap Ball ClosePowerupPopup", "wait 0.5");
		// Half a second in, the coin counter is partway down from 150. At 2.5 seconds the saved
		// total is 50, so this power-up costs 100.
		Assert.InRange(int.Parse(Text("CoinsOnPowerup")), 51, 149);
		Run("wait 2");
		Assert.Equal(50, PlayerPrefs.GetInt("TOTAL_COINS"));
		Assert.False(Active("PowerupPopup"));
		Assert.True(Active("PowerModePowerup"));
		// Power mode turns on the second "6" marker, so two objects named 6 are active.
		Assert.Equal(2, Engine.Objects.Count(o => o.name == "6" && o.activeSelf));
	}

	[Fact]
	public void BallIsBowledAndATouchSwingsButPauseFreezesPlay()
	{
		Endless();
		Run("tap Ball ClosePowerupPopup");
		Bowl();
		Transform ball = Find("Ball").transform;
		tk2dSprite player = Find("Player").GetComponent<tk2dSprite>();
		float start = ball.position.x;
		Run("touch pausebtn", "tap Main Camera PauseGame");
		// A touch on the pause button doesn't swing the bat, yet the ball has moved left since it
		// was bowled.
		Assert.Equal("Ajay_1", player.CurrentSprite.name);
		Assert.True(ball.position.x < start);
		Vector3 paused = ball.position;
		Run("wait 1");
		// While paused, a second of waiting leaves the ball's x unchanged.
		Assert.Equal(paused.x, ball.position.x);
		Run("tap Main Camera ResumeGame", "wait 0.1");
		Assert.True(ball.position.x < paused.x);
		Run("touch", "wait 0.45");
		// 0.45 seconds after a touch, the swing has reached its last frame, 14; a second later it
		// is back on frame 1.
		Assert.Equal("Ajay_14", player.CurrentSprite.name);
		Run("wait 1");
		Assert.Equal("Ajay_1", player.CurrentSprite.name);
	}

	[Fact]
	public void ShotsScoreTheirMarkersAndTheScoreboardUpdates()
	{
		Endless();
		Run("tap Ball ClosePowerupPopup");
		Score("4");
		// A four scores 4 runs from 1 ball. Then a six and a single bring the total to 12 runs
		// from 3 balls.
		Assert.Equal(new[] { "4", "1", "0", "1" }, new[] { "Runs", "Fours", "Sixes", "Balls" }.Select(Text));
		Assert.True(Find("Ball").transform.position.y > 1);
		Bowl();
		Run("touch", "wait 0.21", "hit Bat", "hit 6");
		// GameTest's Find takes the first object named 6, the fifth marker, which the shot tweens
		// toward.
		Assert.True(HOTween.IsTweening(Find("6").transform));
		Run("wait 1");
		Score("2");
		Assert.Equal(new[] { "12", "1", "1", "3" }, new[] { "Runs", "Fours", "Sixes", "Balls" }.Select(Text));
	}

	[Fact]
	public void BowledOffersARevivePaidInCoinsThenEndsTheInnings()
	{
		Endless(coins: 150);
		Run("tap Ball ClosePowerupPopup");
		Bowl();
		Run("hit Stumps");
		// Being bowled switches the stumps to Stump_2, and the revive popup shows 3 seconds later.
		Assert.Equal("Stump_2", Find("Stumps").GetComponent<tk2dSprite>().CurrentSprite.name);
		Run("wait 3");
		Assert.True(Active("RevivePopup"));
		Run("tap Ball ReviveWithCoins");
		// A revive with coins costs 100 (150 to 50) and resets the stumps. The next time the
		// batter is bowled, the game offers no revive and goes to the lose screen.
		Assert.Equal(50, PlayerPrefs.GetInt("TOTAL_COINS"));
		Assert.Equal("Stump", Find("Stumps").GetComponent<tk2dSprite>().CurrentSprite.name);
		Bowl();
		Run("hit Stumps", "wait 3");
		Assert.False(Active("RevivePopup"));
		Assert.True(Active("LoseScreen"));
	}

	[Fact]
	public void ReviveByVideoShowsTheAdKeepsTheCoinsAndBowlsAgain()
	{
		Endless(coins: 150);
		Run("tap Ball ClosePowerupPopup");
		Bowl();
		Run("hit Stumps", "wait 3");
		Assert.Contains("[ads] interstitial shown", Run("tap Ball WatchReviveVideoAd"));
		Assert.False(Active("RevivePopup"));
		// A revive by video shows the interstitial, leaves the coins untouched, and a ball is
		// bowled again within 1.1 seconds.
		Assert.Equal(150, PlayerPrefs.GetInt("TOTAL_COINS"));
		Run("wait 1.1");
		Assert.True(HOTween.IsTweening(Find("Ball").transform));
	}

	[Fact]
	public void ChallengeShowsItsPanelAndIsCompletedOnItsTargets()
	{
		ChallengeList(unlocked: 2);
		Run("tap Challenge_2 SetThisChallenge", "wait 0.1", "tap Ball ClosePowerupPopup", "wait 0.4");
		Assert.True(Active("ChallengePanel"));
		// A six and then a four make 10 runs in two balls, which meets challenge 2's target of 10
		// runs in 6 balls.
		Assert.Equal("Score 10 runs in 6 balls", Text("ChallengeName"));
		Run("tap Ball ClosePanel");
		Score("6");
		Score("4");
		Run("wait 5");
		Assert.Equal("Challenge Completed", Text("WinScreenStats_0"));
		Assert.Equal(20, PlayerPrefs.GetInt("TOTAL_COINS"));
		// Completing the challenge earns 20 coins and raises the unlocked count from 2 to 3.
		Assert.Equal(3, PlayerPrefs.GetInt("CHALLENGES_UNLOCKED"));
		Run("tap Ball NextChallenge");
		Assert.Equal(3, Gameplay.ChallengeNumber);
		// From a challenge, GoToIntro returns to the challenge list, not the intro.
		Assert.Contains("scene 03_Challenges_Screen", Run("tap Ball GoToIntro"));
	}

	[Fact]
	public void GameOverSavesTotalsCountsUpAndRestarts()
	{
		PlayerPrefs.SetInt("TOTAL_RUNS", 495);
		Endless();
		Run("tap Ball ClosePowerupPopup");
		Score("6");
		Score("4");
		Bowl();
		Run("hit Stumps", "wait 5");
		// The stats are padded to two digits: 3 balls shows as "03".
		Assert.Equal(new[] { "10", "03", "01", "01", "00" }, new[] { 2, 1, 3, 4, 5 }.Select(i => Text("WinScreenStats_" + i)));
		// The 495 saved runs plus this innings' 10 make 505. Crossing 500 submits that total to
		// the leaderboard and unlocks the 500-runs achievement.
		Assert.Equal(505, PlayerPrefs.GetInt("TOTAL_RUNS"));
		Assert.Equal(505, GooglePlayManager.instance.Scores["LEADERBOARD_ID_TOTAL_RUNS"]);
		Assert.True(Unlocked("ACHIEVEMENT_ID_500_RUNS"));
		Assert.Contains("scene 04_Gameplay", Run("tap Ball RestartGame"));
		Assert.Contains("scene 02_Intro_Screen", Run("tap Ball GoToIntro"));
	}
}
