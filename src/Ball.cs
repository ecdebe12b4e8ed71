/*
 * Runs one innings of a bat-and-ball game. The ball is tweened along a path toward the batter.
 * Touching the bat sends it on a new trajectory chosen from the batter's current sprite frame and
 * the active challenge. Touching a run marker scores the shot, and touching the stumps ends the
 * innings or offers a revive. Control cycles through GetReady, ThrowBall and NextBall: GetReady
 * resets the ball and applies the selected powerup, ThrowBall starts a tween whose completion
 * calls NextBall, and NextBall updates the scoreboard, checks challenge goals and calls GetReady
 * again while IsGameStarted holds. Per-innings counters live in fields, while coins, lifetime
 * totals and challenge progress go through PlayerPrefs and the static Gameplay settings. GameOver
 * takes a result code: "1" for an ordinary innings end, "2" for a failed challenge and "3" for a
 * completed one.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System.Collections.Generic;

/// <summary>
/// Holds all per-innings state, so reloading the gameplay scene starts from zero counters while
/// PlayerPrefs and Gameplay statics carry over.
/// </summary>
public class Ball : MonoBehaviour
{
	public AudioSource AudSrc;
	public AudioClip BallHit;
	public AudioClip MarkerHit;
	public AudioClip Hit461,Hit462;
	public AudioClip HitStumps;
	public AudioClip ScoreUpdate;

	public GameObject Bat;
	public GameObject LoseScreen;
	public GameObject ChallengePanel;
	public GameObject RevivePopup;
	public GameObject PowerupPopup;
	public GameObject Stumps;
	public GameObject PowerModePowerup;
	public Transform BallMarker;
	public Transform PowerupMarker;
	public Transform WSRestart;
	public Transform WSIntro;
	public Transform WSPlay;
	/// <summary>
	/// Non-boundary shots animate RunMarkers[value - 1], fours use index 3 and sixes index 4;
	/// indices 5 and 6 are only enabled by powerup 2.
	/// </summary>
	public Transform[] RunMarkers;
	public Transform[] AudienceMarkers;
	public Path.HOPath Path1;
	public tk2dSprite Player;
	public tk2dSprite PlayBtnPowerup;

	/// <summary>
	/// IsBallThrown turns true on the first bat contact of a delivery, so further bat contacts are
	/// ignored and run markers can score; TouchedMarker lets only the first marker contact count.
	/// </summary>
	bool IsBallThrown,TouchedMarker;
	/// <summary>
	/// Cleared by FallingStumps and GameOver; NextBall only queues another delivery while it is
	/// true.
	/// </summary>
	public static bool IsGameStarted;
	int LevelTotalBalls,LevelTotalRuns;
	/// <summary>
	/// The streak counters reset whenever a marker result is not that boundary, and challenges 21
	/// and 26 compare them with Gameplay.NoOfFours and Gameplay.NoOfSixs.
	/// </summary>
	int LevelTotalFours, LevelTotalSixs, FoursInARow, SixInARow;
	public tk2dTextMesh PowerupDetails,ChallengeHeader,ChallengeName;
	public tk2dTextMesh PlayerName, Runs, Balls, Fours, Sixes;
	public tk2dTextMesh CoinsOnPowerup, PowerupCoinsText;
	/// <summary>
	/// Index 0 is the header, 1 balls, 2 runs, 3 fours, 4 sixes and 5 coins earned.
	/// </summary>
	public tk2dTextMesh[] WinScreenStats;
	/// <summary>
	/// Compared against Player.CurrentSprite.name at bat contact to decide what kind of shot was
	/// played.
	/// </summary>
	string[] PlayerFrameNames;

	public ParticleSystem FourAnim, SixAnim;

	void Start ()
	{
		// Only indices 1 to 14 are filled below; index 0 stays null.
		PlayerFrameNames = new string[15];
		PlayerName.text = Intro_Screen.SelectedPlayerName;
		LevelTotalBalls = 0;
		LevelTotalFours = 0;
		LevelTotalRuns = 0;
		LevelTotalSixs = 0;

		PowerupPopup.SetActive (true);
		// Formatted to three digits, so 45 coins shows as "045".
		CoinsOnPowerup.text = PlayerPrefs.GetInt ("TOTAL_COINS").ToString ("000");

		for (int i = 1; i < 15; i++)
		{
			// For example, frame 6 of the selected player becomes "<name>_6".
			PlayerFrameNames [i] = Intro_Screen.SelectedPlayerName + "_" + i;
		} 

		Debug.Log (PlayerPrefs.GetInt ("TOTAL_COINS"));
	}

	void ClosePanel()
	{
		ChallengePanel.SetActive (false);
		StartCoroutine (GetReady ());
	}

	IEnumerator ClosePowerupPopup()
	{
		// A paid powerup with fewer than 100 coins ends the coroutine here, leaving the popup open
		// and charging nothing.
		if (Gameplay.PowerupSelected > 0 && PlayerPrefs.GetInt ("TOTAL_COINS") < 100)
		{
			yield break;
		}


		if (Gameplay.PowerupSelected > 0 && PlayerPrefs.GetInt ("TOTAL_COINS") >= 100)
		{
			int tmpCoins = PlayerPrefs.GetInt ("TOTAL_COINS");

			// Counts down inclusively, so 101 values are shown before the new balance is stored,
			// e.g. 250 shows 250 down to 150.
			for (int i = tmpCoins; i >= tmpCoins - 100; i--)
			{
				CoinsOnPowerup.text = i.ToString ("000");
				yield return new WaitForSeconds (0.005f);
			}

			// The deduction is written from the balance read before the animation.
			PlayerPrefs.SetInt ("TOTAL_COINS", tmpCoins - 100);

		}

		yield return new WaitForSeconds (0.3f);

		PowerupPopup.SetActive (false);

		if(Gameplay.IsAChallenge)
			HOTween.Play("ChallengePopup");

		if (Gameplay.IsAChallenge) 
		{
			ChallengePanel.SetActive (true);

			// Sets only the displayed goal text for challenges 1 to 32; the actual win and loss
			// checks use the Gameplay.NoOf* values in NextBall and OnCollisionEnter. Any other
			// number leaves the texts as they were.
			if (Gameplay.ChallengeNumber == 1)
			{
				ChallengeHeader.text = "Challenge 1";
				ChallengeName.text = "Hit 1 four in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 2)
			{
				ChallengeHeader.text = "Challenge 2";
				ChallengeName.text = "Score 10 runs in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 3)
			{
				ChallengeHeader.text = "Challenge 3";
				ChallengeName.text = "Hit 1 six in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 4)
			{
				ChallengeHeader.text = "Challenge 4";
				ChallengeName.text = "Score 20 runs in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 5)
			{
				ChallengeHeader.text = "Challenge 5";
				ChallengeName.text = "Play six balls without hitting 4 and 6";
			}
			else if (Gameplay.ChallengeNumber == 6)
			{
				ChallengeHeader.text = "Challenge 6";
				ChallengeName.text = "Hit two 4s in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 7)
			{
				ChallengeHeader.text = "Challenge 7";
				ChallengeName.text = "Score 40 runs in 12 balls";
			}
			else if (Gameplay.ChallengeNumber == 8)
			{
				ChallengeHeader.text = "Challenge 8";
				ChallengeName.text = "Hit two 6s in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 9)
			{
				ChallengeHeader.text = "Challenge 9";
				ChallengeName.text = "Score 12 runs without hitting 4 in 6 balls";
			}
			else if (Gameplay.ChallengeNumber == 10)
			{
				ChallengeHeader.text = "Challenge 10";
				ChallengeName.text = "Score 50 runs in 15 balls";
			}
			else if (Gameplay.ChallengeNumber == 11)
			{
				ChallengeHeader.text = "Challenge 11";
				ChallengeName.text = "Hit three 4s in 9 balls";
			}
			else if (Gameplay.ChallengeNumber == 12)
			{
				ChallengeHeader.text = "Challenge 12";
				ChallengeName.text = "Hit three 6s in 9 balls";
			}
			else if (Gameplay.ChallengeNumber == 13)
			{
				ChallengeHeader.text = "Challenge 13";
				ChallengeName.text = "Score 22 runs without hitting 6 in 9 balls";
			}
			else if (Gameplay.ChallengeNumber == 14)
			{
				ChallengeHeader.text = "Challenge 14";
				ChallengeName.text = "Hit six 4s in 12 balls";
			}
			else if (Gameplay.ChallengeNumber == 15)
			{
				ChallengeHeader.text = "Challenge 15";
				ChallengeName.text = "Hit six 6s in 12 balls";
			}
			else if (Gameplay.ChallengeNumber == 16)
			{
				ChallengeHeader.text = "Challenge 16";
				ChallengeName.text = "Score 75 runs in 18 balls";
			}
			else if (Gameplay.ChallengeNumber == 17)
			{
				ChallengeHeader.text = "Challenge 17";
				ChallengeName.text = "Score 25 runs without hitting 4 in 9 balls";
			}
			else if (Gameplay.ChallengeNumber == 18)
			{
				ChallengeHeader.text = "Challenge 18";
				ChallengeName.text = "Score 80 runs in one inning";
			}
			else if (Gameplay.ChallengeNumber == 19)
			{
				ChallengeHeader.text = "Challenge 19";
				ChallengeName.text = "Score 36 runs without hitting 6 in 12 balls";
			}
			else if (Gameplay.ChallengeNumber == 20)
			{
				ChallengeHeader.text = "Challenge 20";
				ChallengeName.text = "Hit three 4s and three 6s in one inning";
			}
			else if (Gameplay.ChallengeNumber == 21)
			{
				ChallengeHeader.text = "Challenge 21";
				ChallengeName.text = "Hit five 4s in a row";
			}
			else if (Gameplay.ChallengeNumber == 22)
			{
				ChallengeHeader.text = "Challenge 22";
				ChallengeName.text = "Score 40 in 9 balls";
			}
			else if (Gameplay.ChallengeNumber == 23)
			{
				ChallengeHeader.text = "Challenge 23";
				ChallengeName.text = "Hit six 4s and six 6s in one inning";
			}
			else if (Gameplay.ChallengeNumber == 24)
			{
				ChallengeHeader.text = "Challenge 24";
				ChallengeName.text = "Score 60 runs in 13 balls";
			}
			else if (Gameplay.ChallengeNumber == 25)
			{
				ChallengeHeader.text = "Challenge 25";
				ChallengeName.text = "Score 75 runs in 15 balls";
			}
			else if (Gameplay.ChallengeNumber == 26)
			{
				ChallengeHeader.text = "Challenge 26";
				ChallengeName.text = "Hit five 6s in a row";
			}
			else if (Gameplay.ChallengeNumber == 27)
			{
				ChallengeHeader.text = "Challenge 27";
				ChallengeName.text = "Hit eight 4s in 12 balls";
			}
			else if (Gameplay.ChallengeNumber == 28)
			{
				ChallengeHeader.text = "Challenge 28";
				ChallengeName.text = "Score a century in 30 balls";
			}
			else if (Gameplay.ChallengeNumber == 29)
			{
				ChallengeHeader.text = "Challenge 29";
				ChallengeName.text = "Hit twelve 4s in 18 balls";
			}
			else if (Gameplay.ChallengeNumber == 30)
			{
				ChallengeHeader.text = "Challenge 30";
				ChallengeName.text = "Score 150 runs in one inning";
			}
			else if (Gameplay.ChallengeNumber == 31)
			{
				ChallengeHeader.text = "Challenge 31";
				ChallengeName.text = "Hit nine 6s in 18 balls";
			}
			else if (Gameplay.ChallengeNumber == 32)
			{
				ChallengeHeader.text = "Challenge 32";
				ChallengeName.text = "Score a double century in one inning";
			}

		} 
		else
		{
			// Outside challenges there is no panel to close, so deliveries begin straight away.
			StartCoroutine (GetReady ());
		}
	}

	IEnumerator GetReady()
	{
		// Powerup 1 hides the stumps while fewer than 11 balls have been counted; NextBall shows
		// them again after ball 10.
		if (Gameplay.PowerupSelected == 1 && LevelTotalBalls < 11)
		{
			Stumps.SetActive (false);
		}
		// The IsInvoking guard schedules the 30-second timer once rather than restarting it on
		// every delivery.
		if (Gameplay.PowerupSelected == 4 && !IsInvoking("FreezedBalls")) 
		{
			Invoke ("FreezedBalls", 30f);
		}
		if (Gameplay.PowerupSelected == 2)
		{
			PowerModePowerup.SetActive (true);

			// Power mode adds two extra run markers for this and later deliveries.
			RunMarkers [5].gameObject.SetActive (true);
			RunMarkers [6].gameObject.SetActive (true);
		} 

		IsBallThrown = false;
		TouchedMarker = false;
		IsGameStarted = true;
		// Stops physics motion left from the previous hit before snapping the ball to the start of
		// the path.
		GetComponent<Rigidbody> ().velocity = Vector3.zero;
		transform.position = Path1.Points [0];
		// The marker's x is random between -0.5 and 0; ThrowBall copies this position into the
		// path so each delivery pitches at a different spot.
		BallMarker.localPosition = new Vector3 (Random.Range (-0.5f, 0f), -0.9f, -0.2f);

		yield return new WaitForSeconds (1f);
		ThrowBall ();
	}

	/// <summary>
	/// Clearing the selection when the timer fires lets ThrowBall count balls again and stops
	/// GetReady from scheduling another timer.
	/// </summary>
	void FreezedBalls()
	{
		Gameplay.PowerupSelected = 0;
	}

	void ThrowBall()
	{
		// Point 2 follows the marker placed by GetReady and point 3 is the end point with a random
		// height, so GetReady must run before ThrowBall.
		Path1.Points [2].Set (BallMarker.localPosition.x, BallMarker.localPosition.y, BallMarker.localPosition.z);
		Path1.Points [3].Set (-2f, Random.Range (-0.5f, -0.22f), -0.2f);

		// While the freeze timer is pending, deliveries are not counted.
		if (!IsInvoking ("FreezedBalls"))
			LevelTotalBalls++;

		// Later deliveries are faster: balls 1 to 14 take 1.7 to 1.9 s, 15 to 24 take 1.5 to 1.7 s
		// and 25 on take 1.2 to 1.6 s.
		float tmpDuration = LevelTotalBalls < 15 ? Random.Range (1.7f,1.9f) : LevelTotalBalls < 25 ? 
			Random.Range (1.5f,1.7f) : Random.Range (1.2f,1.6f);
		
		// If the bat never touches the ball, the tween completes and NextBall is called by name on
		// this object.
		HOTween.To (transform,tmpDuration,
			new TweenParms()
			.Prop ("position", Path1.MakePlugVector3Path().Is2D(true))
			.Ease (EaseType.Linear)
			.OnComplete(this.gameObject,"NextBall"));
	}
	void OnCollisionEnter(Collision coll)
	{
		// A stumps hit is handled separately from the bat and run-marker checks below.
		if (coll.gameObject.CompareTag ("Stumps"))
		{
			StartCoroutine (FallingStumps (coll.gameObject));
		}

		if (coll.gameObject.CompareTag ("Bat") && !IsBallThrown)
		{
			IsBallThrown = true;
			AudSrc.PlayOneShot (BallHit);
			// Killing the delivery tween stops its OnComplete from firing; the shot tween chosen
			// below calls NextBall instead.
			HOTween.Kill (transform);

			// During challenge 21, once three fours are in a row, every hit goes to the same
			// height as the four branch further down.
			if (Gameplay.ChallengeNumber == 21 && FoursInARow >= 3)
			{
				HOTween.To (transform, Random.Range (0.4f, 0.7f),
					new TweenParms()
					.Prop ("localPosition", new Vector3 (3f, Random.Range (1.1f, 1.1f), -0.2f))
					.Ease (EaseType.Linear)
					.OnComplete(this.gameObject,"NextBall"));
			}
			else if (Gameplay.ChallengeNumber == 26 && SixInARow >= 3)
			{
				HOTween.To (transform, Random.Range (0.4f, 0.7f),
					new TweenParms()
					.Prop ("localPosition", new Vector3 (3f, Random.Range (1.7f, 1.7f), -0.2f))
					.Ease (EaseType.Linear)
					.OnComplete(this.gameObject,"NextBall"));
			}
			else if (Player.CurrentSprite.name == PlayerFrameNames[5] || Player.CurrentSprite.name == PlayerFrameNames[7])
			{
				HOTween.To (transform, Random.Range (0.4f, 0.7f),
					new TweenParms()
					.Prop ("localPosition", new Vector3 (3f, Random.Range (-0.6f, 0.56f), -0.2f))
					.Ease (EaseType.Linear)
					.OnComplete(this.gameObject,"NextBall"));
			}
			else if (Player.CurrentSprite.name == PlayerFrameNames[6])
			{
				// In challenges 5, 9, 13, 17 and 19, frame 6 always gives a low shot.
				if (Gameplay.ChallengeNumber == 5 || Gameplay.ChallengeNumber == 9 || Gameplay.ChallengeNumber == 13 || 
					Gameplay.ChallengeNumber == 17 || Gameplay.ChallengeNumber == 19)
				{
					HOTween.To (transform, Random.Range (0.4f, 0.7f),
						new TweenParms()
						.Prop ("localPosition", new Vector3 (3f, Random.Range (-0.6f, 0.56f), -0.2f))
						.Ease (EaseType.Linear)
						.OnComplete(this.gameObject,"NextBall"));
				}
				else if (Random.Range (1, 3) == 1)
				{
					HOTween.To (transform, Random.Range (.4f, .7f),
						new TweenParms()
						.Prop ("localPosition", new Vector3 (3f, Random.Range (-0.6f, 0.56f), -0.2f))
						.Ease (EaseType.Linear)
						.OnComplete(this.gameObject,"NextBall"));
				} else // will hit 4
				{
					HOTween.To (transform, Random.Range (0.4f, 0.7f),
						new TweenParms()
						.Prop ("localPosition", new Vector3 (3f, Random.Range (1.1f, 1.1f), -0.2f))
						.Ease (EaseType.Linear)
						.OnComplete(this.gameObject,"NextBall"));
				}
			}
			else if (Player.CurrentSprite.name == PlayerFrameNames[8] || Player.CurrentSprite.name == PlayerFrameNames[10])
			{
				HOTween.To (transform, Random.Range (0.4f, 0.7f),
					new TweenParms()
					.Prop ("localPosition", new Vector3 (3f, Random.Range (1.1f, 1.1f), -0.2f))
					.Ease (EaseType.Linear)
					.OnComplete(this.gameObject,"NextBall"));
			}
			else if (Player.CurrentSprite.name == PlayerFrameNames[9] || Player.CurrentSprite.name == PlayerFrameNames[11] || Player.CurrentSprite.name == PlayerFrameNames[12])
			{
				HOTween.To (transform, Random.Range (0.4f, 0.7f),
					new TweenParms()
					.Prop ("localPosition", new Vector3 (3f, Random.Range (1.7f, 1.7f), -0.2f))
					.Ease (EaseType.Linear)
					.OnComplete(this.gameObject,"NextBall"));
			}
			else
			{
				// Any other frame produces no shot; the next ball starts at once, and IsBallThrown
				// stays true until GetReady clears it.
				StartCoroutine (NextBall ());
			}
		}

		if (coll.gameObject.CompareTag ("Run Marker") && IsBallThrown && !TouchedMarker)
		{
			// The marker's object name is its run value, and int.Parse throws if the name is not
			// an integer.
			int tmpValue = int.Parse(coll.gameObject.name);
			TouchedMarker = true;

			if (tmpValue == 4)
			{
				FourAnim.Play (true);
				LevelTotalFours++;
				FoursInARow++;

				// Picks either clip with equal chance.
				AudSrc.PlayOneShot ((Random.Range (1, 3) == 1) ? Hit461 : Hit462);

				// A relative nudge of 0.07 on x with two yoyo loops moves the marker out and back.
				HOTween.To (RunMarkers [3],0.2f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0.07f, 0,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (2, LoopType.Yoyo));
				HOTween.To (AudienceMarkers [0],0.3f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0, 0.025f,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (4, LoopType.Yoyo)
					.Delay (0.25f));
				HOTween.To (AudienceMarkers [1],0.2f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0, 0.025f,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (6, LoopType.Yoyo)
					.Delay (0.25f));
				HOTween.To (AudienceMarkers [2],0.2f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0, 0.025f,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (6, LoopType.Yoyo)
					.Delay (0.25f));

				if (Gameplay.IsAChallenge)
				{
					// Challenge 21 completes once the streak reaches NoOfFours; NoOfFours of -1
					// means any four fails the challenge.
					if (Gameplay.ChallengeNumber == 21 && Gameplay.NoOfFours == FoursInARow)
						StartCoroutine (GameOver ("3"));
					if (Gameplay.NoOfFours == -1)
						StartCoroutine (GameOver ("2"));
				}
			} 
			else
			{
				FoursInARow = 0;
			}

			// The four branch above has already reset FoursInARow to 0 when this is not a four, and
			// this branch resets SixInARow when this is not a six. So any other result breaks
			// both streaks.
			if (tmpValue == 6)
			{
				SixAnim.Play (true);
				LevelTotalSixs++;
				SixInARow++;

				AudSrc.PlayOneShot ((Random.Range (1, 3) == 1) ? Hit461 : Hit462);

				HOTween.To (RunMarkers [4],0.2f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0.07f, 0,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (2, LoopType.Yoyo));
				HOTween.To (AudienceMarkers [3],0.2f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0, 0.025f,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (6, LoopType.Yoyo)
					.Delay (0.25f));
				HOTween.To (AudienceMarkers [4],0.3f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0, 0.025f,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (4, LoopType.Yoyo)
					.Delay (0.25f));
				HOTween.To (AudienceMarkers [5],0.3f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0, 0.025f,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (4, LoopType.Yoyo)
					.Delay (0.25f));

				if (Gameplay.IsAChallenge)
				{
					// Challenge 26 completes once the streak reaches NoOfSixs; NoOfSixs of -1
					// means any six fails the challenge.
					if (Gameplay.ChallengeNumber == 26 && Gameplay.NoOfSixs == SixInARow)
						StartCoroutine (GameOver ("3"));
					if (Gameplay.NoOfSixs == -1)
						StartCoroutine (GameOver ("2"));
				}
			} 
			else
			{
				SixInARow = 0;
			}

			if (tmpValue != 4 && tmpValue != 6)
			{
				// For example, a 2 animates RunMarkers[1]; a value of 0 would index -1, so these
				// marker names must be at least 1.
				HOTween.To (RunMarkers [tmpValue - 1],0.2f,
					new TweenParms()
					.Prop ("localPosition", new Vector3 (0.07f, 0,0), true)
					.Ease (EaseType.EaseOutQuart)
					.Loops (2, LoopType.Yoyo));
			}

			// Kept so the century counter below increases only on the hit that crosses 100.
			int tmpRunsBefore = LevelTotalRuns;

			// Powerup 3 doubles the runs only, so a six adds 12 while LevelTotalSixs still rises
			// by one.
			if (Gameplay.PowerupSelected == 3)
				LevelTotalRuns += tmpValue * 2;	
			else
				LevelTotalRuns += tmpValue;

			// Achievements are checked after every scoring hit outside challenges, so once a
			// threshold is passed the unlock call repeats on later hits.
			if (!Gameplay.IsAChallenge) 
			{
				if (LevelTotalRuns >= 50 && LevelTotalBalls <= 15)
				{
					SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_FAST_FIFTY");
				}

				if (LevelTotalRuns >= 100 && LevelTotalBalls <= 30)
				{
					SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_FAST_CENTURY");
				}

				if (LevelTotalRuns >= 100)
				{
					SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_CENTURY");
					// A century is counted once, on the hit that takes the innings to 100.
					if (tmpRunsBefore < 100)
						PlayerPrefs.SetInt ("TOTAL_CENTURIES", PlayerPrefs.GetInt ("TOTAL_CENTURIES") + 1);

					if (PlayerPrefs.GetInt ("TOTAL_CENTURIES") >= 5)
					{
						SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_FIVE_CENTURIES");
					}

					if (LevelTotalRuns >= 200)
					{
						SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_DOUBLE_CENTURY");
					}
				}
			}
		}
	}

	IEnumerator FallingStumps(GameObject go)
	{
		// Clearing this makes NextBall stop queuing deliveries.
		IsGameStarted = false;

		// The revive methods set the sprite back to "Stump".
		Stumps.GetComponent<tk2dSprite> ().SetSprite ("Stump_2");

		AudSrc.PlayOneShot (HitStumps);

		// Tilts the struck stump to 16.16 degrees and back once.
		HOTween.To (go.transform,0.2f,
			new TweenParms()
			.Prop ("localRotation", Quaternion.Euler (0, 0,16.16f))
			.Ease (EaseType.Linear)
			.Loops (2, LoopType.Yoyo));

		yield return new WaitForSeconds (1f);

		// Reviving costs 100 coins, so the revive popup is offered only with at least that
		// balance.
		if (PlayerPrefs.GetInt ("TOTAL_COINS") < 100)
		{
			if (Gameplay.IsAChallenge)
				StartCoroutine (GameOver ("2"));
			else 
				StartCoroutine (GameOver ("1"));
		} 
		else
		{
			RevivePopup.SetActive (true);
		}
	}

	IEnumerator NextBall()
	{
		// Refreshes the scoreboard after every delivery, including unhit and frameless ones.
		Runs.text = LevelTotalRuns.ToString ();
		Fours.text = LevelTotalFours.ToString ();
		Sixes.text = LevelTotalSixs.ToString ();
		Balls.text = LevelTotalBalls.ToString ();

		// Brings the stumps back after ball 10 when powerup 1 hid them.
		if (!Stumps.activeSelf && LevelTotalBalls > 10)
		{
			Stumps.SetActive (true);
		}

		yield return new WaitForSeconds (1f);

		if (Gameplay.IsAChallenge)
		{
			// Challenge 5 can only be completed by surviving NoOfBalls deliveries; a boundary
			// fails it through the -1 checks in OnCollisionEnter.
			if (Gameplay.ChallengeNumber == 5)
			{
				if(LevelTotalBalls >= Gameplay.NoOfBalls)
					StartCoroutine (GameOver ("3"));
			} 
			else if ((LevelTotalBalls <= Gameplay.NoOfBalls || Gameplay.NoOfBalls == 0) &&
				LevelTotalRuns >= Gameplay.NoOfRuns && (LevelTotalFours >= Gameplay.NoOfFours || Gameplay.NoOfFours == -1) &&
				(LevelTotalSixs >= Gameplay.NoOfSixs || Gameplay.NoOfSixs == -1))
			{
				// Challenges 21 and 26 complete only through the streak checks in
				// OnCollisionEnter.
				if(Gameplay.ChallengeNumber != 21 && Gameplay.ChallengeNumber != 26)
					StartCoroutine (GameOver ("3"));
			} 
			else if (LevelTotalBalls >= Gameplay.NoOfBalls && Gameplay.NoOfBalls != 0)
			{
				StartCoroutine (GameOver ("2"));	
			}
		}

		HOTween.Kill (transform);
		Camera.main.SendMessage ("PlayerDefaultPosition");
		// GameOver sets IsGameStarted to false before its first yield, so a GameOver started just
		// above already stops the loop here.
		if (IsGameStarted)
			StartCoroutine (GetReady ());
	}

	IEnumerator GameOver (string res)
	{
		// Lifetime totals, the leaderboard score and run achievements update only for ordinary
		// innings.
		if (!Gameplay.IsAChallenge) 
		{
			PlayerPrefs.SetInt ("TOTAL_RUNS", PlayerPrefs.GetInt ("TOTAL_RUNS") + LevelTotalRuns);
			PlayerPrefs.SetInt ("TOTAL_SIXES", PlayerPrefs.GetInt ("TOTAL_SIXES") + LevelTotalSixs);
			PlayerPrefs.SetInt ("TOTAL_FOURS", PlayerPrefs.GetInt ("TOTAL_FOURS") + LevelTotalFours);

			SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById ("LEADERBOARD_ID_TOTAL_RUNS", PlayerPrefs.GetInt ("TOTAL_RUNS"));

			if (PlayerPrefs.GetInt ("TOTAL_RUNS") >= 500)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_500_RUNS");
			}

			if (PlayerPrefs.GetInt ("TOTAL_RUNS") >= 1000)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_1000_RUNS");
			}
			if (PlayerPrefs.GetInt ("TOTAL_RUNS") >= 5000)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_5000_RUNS");
			}

			if (PlayerPrefs.GetInt ("TOTAL_SIXES") >= 50)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_50_SIXES");
			}
			if (PlayerPrefs.GetInt ("TOTAL_SIXES") >= 100)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_100_SIXES");
			}

			if (PlayerPrefs.GetInt ("TOTAL_FOURS") >= 50)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_50_FOURS");
			}
			if (PlayerPrefs.GetInt ("TOTAL_FOURS") >= 100)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_100_FOURS");
			}
		} 

		if (Gameplay.ChallengeNumber >= 5)
		{
			SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_CHALLENGE_5");
		}

		if (Gameplay.ChallengeNumber >= 15)
		{
			SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_CHALLENGE_15");
		}
		if (Gameplay.ChallengeNumber >= 32)
		{
			SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById ("ACHIEVEMENT_ID_CHALLENGE_32");
		}

		// Stops the delivery loop and clears the powerup so it does not carry into the next
		// innings.
		IsGameStarted = false;
		Gameplay.PowerupSelected = 0;

		// Guards against a second GameOver call in the same innings, such as a marker check and a
		// NextBall check both firing, repeating the rewards.
		if (!LoseScreen.activeSelf)
		{
			LoseScreen.SetActive (true);

			if (res == "2")
			{
				WinScreenStats [0].text = "Challenge Failed";
			}
			else if (res == "3")
			{
				WinScreenStats [0].text = "Challenge Completed";
			}
				
			// Counts up inclusively so the last value shown is the real total, formatted as two
			// digits, e.g. 7 shows "07".
			for (int i = 0; i <= LevelTotalRuns; i++) 
			{
				WinScreenStats [2].text = i.ToString ("00");
				yield return new WaitForSeconds (0.01f);
			}

			AudSrc.PlayOneShot (ScoreUpdate);

			for (int i = 0; i <= LevelTotalBalls; i++) 
			{
				WinScreenStats [1].text = i.ToString ("00");
				yield return new WaitForSeconds (0.01f);
			}

			AudSrc.PlayOneShot (ScoreUpdate);

			for (int i = 0; i <= LevelTotalFours; i++) 
			{
				WinScreenStats [3].text = i.ToString ("00");
				yield return new WaitForSeconds (0.01f);
			}

			AudSrc.PlayOneShot (ScoreUpdate);

			for (int i = 0; i <= LevelTotalSixs; i++) 
			{
				WinScreenStats [4].text = i.ToString ("00");
				yield return new WaitForSeconds (0.01f);
			}

			AudSrc.PlayOneShot (ScoreUpdate);

			if (res == "1")
			{
				// Integer division gives 20 coins per full hundred: 250 runs earn 40 coins, and 99
				// earn none.
				int tmpCoins = (LevelTotalRuns / 100)*20;
				for (int i = 0; i <= tmpCoins; i++) 
				{
					WinScreenStats [5].text = i.ToString ("00");
					yield return new WaitForSeconds (0.01f);
					AudSrc.PlayOneShot (ScoreUpdate);
				}
				PlayerPrefs.SetInt ("TOTAL_COINS", tmpCoins + PlayerPrefs.GetInt ("TOTAL_COINS"));
			} 
			else if (res == "3")
			{
				Debug.Log (PlayerPrefs.GetInt ("CHALLENGES_UNLOCKED"));
				// Coins are paid only when this challenge is not yet behind the unlocked count, so
				// replaying an earlier challenge earns nothing.
				if (PlayerPrefs.GetInt ("CHALLENGES_UNLOCKED") <= Gameplay.ChallengeNumber)
				{
					// Rewards rise by tier: challenges 1 to 5 earn 20, 6 to 10 earn 30, 11 to 15
					// earn 40, 16 to 20 earn 50, 21 to 25 earn 60, and 26 on earn 70; challenge 12
					// earns 40.
					int tmpCoins = Gameplay.ChallengeNumber < 6 ? 20 : Gameplay.ChallengeNumber < 11 ? 30 : 
						Gameplay.ChallengeNumber < 16 ? 40 : Gameplay.ChallengeNumber < 21 ? 50 : Gameplay.ChallengeNumber < 26 ? 60 : 70;
					for (int i = 0; i <= tmpCoins; i++) 
					{
						WinScreenStats [5].text = i.ToString ("00");
						yield return new WaitForSeconds (0.01f);
						AudSrc.PlayOneShot (ScoreUpdate);
					}
					PlayerPrefs.SetInt ("TOTAL_COINS", tmpCoins + PlayerPrefs.GetInt ("TOTAL_COINS"));
				}
			} 
			else
			{
				WinScreenStats [5].text = "0";
			}

			// The restart button slides in unless the challenge was completed.
			if (res != "3")
			{
				HOTween.To (WSRestart, 0.7f,
					new TweenParms()
					.Prop ("localPosition", new PlugVector3Y (-0.86f),false)
					.Ease (EaseType.EaseOutBack)
					.Delay (0.2f));
			} 

			// Outside ordinary innings the intro button leads back to level selection, and after a
			// completion it moves to the centre as the only button.
			if (res != "1")
			{
				WSIntro.GetComponent<tk2dSprite> ().SetSprite ("Btn_Levelselect");

				if (res == "3")
				{
					WSIntro.localPosition = new Vector3 (0, WSIntro.localPosition.y, WSIntro.localPosition.z);
				}
			}

			if (res == "3")
			{
				WinScreenStats [0].text = "Challenge Completed";	
				// Unlocks the next challenge only when this one was the newest unlocked; this runs
				// after the coin check above, which still saw the old count.
				if (PlayerPrefs.GetInt ("CHALLENGES_UNLOCKED") == Gameplay.ChallengeNumber)
				{
					PlayerPrefs.SetInt ("CHALLENGES_UNLOCKED", Gameplay.ChallengeNumber + 1);
				}
			} 

			HOTween.To (WSIntro, 0.7f,
				new TweenParms()
				.Prop ("localPosition", new PlugVector3Y (-0.86f),false)
				.Ease (EaseType.EaseOutBack));
		}
	}

	void GoToIntro()
	{
		// Sends challenge players back to the challenge list and others to the intro screen.
		if (Gameplay.IsAChallenge)
		{
			Application.LoadLevel ("03_Challenges_Screen");
		} 
		else
		{
			Application.LoadLevel ("02_Intro_Screen");
		}
	}

	void NextChallenge()
	{
		// Advancing relies on the static Gameplay fields surviving the scene reload.
		Gameplay.IsAChallenge = true;
		Gameplay.ChallengeNumber++;

		Application.LoadLevel ("04_Gameplay");
	}

	void RestartGame()
	{
		// Reloads the scene, so instance counters reset while the static Gameplay choices stay.
		Application.LoadLevel ("04_Gameplay");
	}

	void CloseRevivePopup()
	{
		// Declining a revive ends the innings the same way as having too few coins in
		// FallingStumps.
		RevivePopup.SetActive (false);
		if (Gameplay.IsAChallenge)
			StartCoroutine (GameOver ("2"));
		else
			StartCoroutine (GameOver ("1"));
	}

	void WatchReviveVideoAd()
	{
		// Restores the stumps and restarts deliveries, keeping the runs and balls already counted.
		SA_Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd ();
		Stumps.GetComponent<tk2dSprite> ().SetSprite ("Stump");
		IsGameStarted = true;
		RevivePopup.SetActive (false);
		StartCoroutine (GetReady ());
	}

	void ReviveWithCoins()
	{
		// FallingStumps only offers this popup with at least 100 coins, so the balance stays at or
		// above zero.
		PlayerPrefs.SetInt ("TOTAL_COINS", PlayerPrefs.GetInt ("TOTAL_COINS") - 100);
		Stumps.GetComponent<tk2dSprite> ().SetSprite ("Stump");
		IsGameStarted = true;
		RevivePopup.SetActive (false);
		StartCoroutine (GetReady ());
	}

	void Chosepowerup1()
	{
		// Choosing the selected powerup again clears the selection, moving the marker away from
		// the option slots.
		if (Gameplay.PowerupSelected == 1)
		{
			Gameplay.PowerupSelected = 0;
			PowerupMarker.localPosition = new Vector3(5,5,-1.45f);
			PowerupDetails.text = string.Empty;
			PlayBtnPowerup.color = new Color32 (255, 255, 255, 255);
			PowerupCoinsText.text = string.Empty;	
		} 
		else
		{
			Gameplay.PowerupSelected = 1;
			PowerupMarker.localPosition = new Vector3(-0.45f,-0.04f,-1.47f);
			PowerupDetails.text = "Not Out for 10 Balls";
			PowerupCoinsText.text = "Coins: 100";
			// The play button is greyed when coins fall short, matching the refusal in
			// ClosePowerupPopup.
			if (PlayerPrefs.GetInt ("TOTAL_COINS") < 100)
			{
				PlayBtnPowerup.color = new Color32 (100, 100, 100, 255);
			}
		}
	}

	void Chosepowerup2()
	{
		// Same toggle as Chosepowerup1, for power mode.
		if (Gameplay.PowerupSelected == 2)
		{
			Gameplay.PowerupSelected = 0;
			PowerupMarker.localPosition = new Vector3(5,5,-1.45f);
			PowerupDetails.text = string.Empty;
			PlayBtnPowerup.color = new Color32 (255, 255, 255, 255);
			PowerupCoinsText.text = string.Empty;
		} 
		else
		{
			Gameplay.PowerupSelected = 2;
			PowerupMarker.localPosition = new Vector3(-0.15f,-0.04f,-1.47f);
			PowerupDetails.text = "Power Mode (only 6's & 4's)";
			PowerupCoinsText.text = "Coins: 100";
			if (PlayerPrefs.GetInt ("TOTAL_COINS") < 100)
			{
				PlayBtnPowerup.color = new Color32 (100, 100, 100, 255);
			}
		}
	}

	void Chosepowerup3()
	{
		// Same toggle, for doubled runs.
		if (Gameplay.PowerupSelected == 3)
		{
			Gameplay.PowerupSelected = 0;
			PowerupMarker.localPosition = new Vector3(5,5,-1.45f);
			PowerupDetails.text = string.Empty;
			PlayBtnPowerup.color = new Color32 (255, 255, 255, 255);
			PowerupCoinsText.text = string.Empty;
		} 
		else
		{
			Gameplay.PowerupSelected = 3;
			PowerupMarker.localPosition = new Vector3(0.15f,-0.04f,-1.47f);
			PowerupDetails.text = "Score will be doubled";
			PowerupCoinsText.text = "Coins: 100";
			if (PlayerPrefs.GetInt ("TOTAL_COINS") < 100)
			{
				PlayBtnPowerup.color = new Color32 (100, 100, 100, 255);
			}
		}
	}

	void Chosepowerup4()
	{
		// Same toggle, for the 30-second freeze.
		if (Gameplay.PowerupSelected == 4)
		{
			Gameplay.PowerupSelected = 0;
			PowerupMarker.localPosition = new Vector3(5,5,-1.45f);
			PowerupDetails.text = string.Empty;
			PlayBtnPowerup.color = new Color32 (255, 255, 255, 255);
			PowerupCoinsText.text = string.Empty;
		} 
		else
		{
			Gameplay.PowerupSelected = 4;
			PowerupMarker.localPosition = new Vector3(0.45f,-0.04f,-1.47f);
			PowerupDetails.text = "Freeze balls for 30 seconds";
			PowerupCoinsText.text = "Coins: 100";
			if (PlayerPrefs.GetInt ("TOTAL_COINS") < 100)
			{
				PlayBtnPowerup.color = new Color32 (100, 100, 100, 255);
			}
		}
	}

	void DeselectPoperup()
	{
		// Applies the same reset that the toggle methods use when a selection is cleared.
		Gameplay.PowerupSelected = 0;
		PowerupMarker.localPosition = new Vector3(5,5,-1.45f);
		PowerupDetails.text = string.Empty;
		PlayBtnPowerup.color = new Color32 (255, 255, 255, 255);
		PowerupCoinsText.text = string.Empty;
	}

	void Btn_Store()
	{
		// Loads the store scene without saving any innings state.
		Application.LoadLevel ("05_Store");
	}
}
