/*
 * Runs the batting scene. Static fields carry the mode, challenge targets and powerup in from the
 * menu screens, and Start dresses the batter from the chosen team's sprites and starts the
 * background flash and light animations. While Ball.IsGameStarted is true, a single touch starts a
 * timed swing, and IsHitting blocks another until PlayerDefaultPosition clears it. Pausing sets
 * time scale to 0; resuming also cancels any swing and restores the idle pose.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Gameplay : MonoBehaviour {
	
	public GameObject PauseScreen;
	public Transform Bat;
	public Transform[] Flash;
	public Transform[] DiscoLights;
	public tk2dSprite Player;
	public tk2dSpriteCollectionData[] TeamSpriteCollection;
	
	private bool IsHitting;
	
	public static bool IsAChallenge;
	public tk2dTextMesh WinScreenPlayerName;
	public static int PowerupSelected;
	
	public static int ChallengeNumber;
	public static int NoOfBalls;
	public static int NoOfRuns;
	public static int NoOfSixs;
	public static int NoOfFours;
	
	
	
	// Use this for initialization
	void Start () {
		SA_Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
		SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
		
		IsHitting = false;
		WinScreenPlayerName.text = Intro_Screen.SelectedPlayerName;
		
		
		// Sprite names are the player name plus a frame number, so the name chosen on the intro
		// screen must match sprites in the team's collection. Frame _1 is the idle pose.
		foreach(tk2dSpriteCollectionData tc in TeamSpriteCollection)
		{
			if(tc.name == Intro_Screen.SelectedTeamName)
			{
				Player.SetSprite(tc, Intro_Screen.SelectedPlayerName+"_1");
			}
		}
		
		// Integer Random.Range excludes the upper bound, so the first flash comes after 3 to 9
		// seconds.
		Invoke ("ShowFlash",Random.Range(3,10));
		for(int i=0; i< DiscoLights.Length; i++)
		{
			// Each light rocks -40 degrees from its own rotation and back forever, with a random
			// period so the lights drift out of step.
			HOTween.To(DiscoLights[i], Random.Range(2.0f,4.0f), new TweenParms().Prop("localRotation", new Vector3(0f,0f,-40f), true).Loops(-1, LoopType.Yoyo).Ease(EaseType.Linear));
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!Ball.IsGameStarted)
			return;
		
		
		if(Input.touchCount == 1 && IsHitting == false)
		{
			Ray r = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
			RaycastHit hit;
			// A touch on the object named pausebtn is left to the pause button and does not start
			// a swing.
			if(Physics.Raycast(r, out hit, 100) && hit.collider.gameObject.name == "pausebtn")
			{
				return;
			}
			StartCoroutine("PlayShot");
		}
	}
	
	/// <summary>
	/// Plays frames _2 to _14 at 0.02 s each, moving the bat to match every frame, then holds the
	/// last frame for 1 s before returning to idle. WaitForSeconds runs on scaled time, so pausing
	/// freezes the swing midway.
	/// </summary>
	IEnumerator PlayShot()
	{
		IsHitting = true;
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_2");
		Bat.localPosition = new Vector3(-0.243f,0.066f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,317.6f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_3");
		Bat.localPosition = new Vector3(-0.207f,0.114f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,300f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_4");
		Bat.localPosition = new Vector3(-0.16f,0.212f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,268f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_5");
		Bat.localPosition = new Vector3(-0.166f,-0.031f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,6.34f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_6");
		Bat.localPosition = new Vector3(-0.073f,-0.109f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,42f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_7");
		Bat.localPosition = new Vector3(-0.015f,-0.126f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,58.81f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_8");
		Bat.localPosition = new Vector3(0.071f,-0.169f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,87.19f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_9");
		Bat.localPosition = new Vector3(0.111f,-0.181f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,108.82f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_10");
		Bat.localPosition = new Vector3(0.175f,-0.162f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,124.47f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_11");
		Bat.localPosition = new Vector3(0.21f,-0.125f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,139.67f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_12");
		Bat.localPosition = new Vector3(0.271f,-0.083f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,151.53f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_13");
		Bat.localPosition = new Vector3(0.32f,-0.001f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,169.71f);
		yield return new WaitForSeconds(0.02f);
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_14");
		Bat.localPosition = new Vector3(0.332f,0.137f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,196.6f);
		yield return new WaitForSeconds(1f);
		PlayerDefaultPosition();
	}
	
	void PlayerDefaultPosition()
	{
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_1");
		Bat.localPosition = new Vector3(-0.321f,-0.121f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,191f);
		IsHitting = false;
	}
	
	void ShowFlash()
	{
		// Random.Range(0,4) picks index 0 to 3, so Flash needs at least four entries. The two-loop
		// yoyo scales to 1 and back.
		HOTween.To(Flash[Random.Range(0,4)], Random.Range(0.1f, 0.25f), new TweenParms().Prop("localScale",new Vector3(1f,1f,1f)).Loops(2, LoopType.Yoyo).Ease(EaseType.Linear));
		// Rescheduling from inside itself keeps flashes coming at random gaps of 3 to 9 seconds.
		Invoke ("ShowFlash",Random.Range(3,10));
	}
	
	void PauseGame()
	{
		PauseScreen.SetActive(true);
		// A time scale of 0 also halts the Invoke timer and the waits in PlayShot.
		Time.timeScale = 0;
	}
	
	void ResumeGame()
	{
		PauseScreen.SetActive(false);
		// Stopping by name works because PlayShot was started by name. The reset below matches
		// PlayerDefaultPosition, so a swing cut off by the pause does not leave the bat mid-swing.
		StopCoroutine("PlayShot");
		Player.SetSprite(Intro_Screen.SelectedPlayerName+"_1");
		Bat.localPosition = new Vector3(-0.321f,-0.121f,0f);
		Bat.localEulerAngles = new Vector3(0f,0f,191f);
		IsHitting = false;
		Time.timeScale = 1;
	}
}
