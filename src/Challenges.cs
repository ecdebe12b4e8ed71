/*
 * Each challenge button takes its challenge number from its own GameObject name and unlocks itself
 * once saved progress reaches that number. On press, it passes its targets to Gameplay through
 * static fields and loads the gameplay scene.
 */
using UnityEngine;

public class Challenges : MonoBehaviour {
	
	public GameObject LockIcon;
	public int NoOfBalls;
	public int NoOfRuns;
	public int NoOfSixs;
	public int NoOfFours;
	
	
	
	
	void Start()
	{
		SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
		SA_Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
		SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
		
		// The number is the object name from index 10 on. With CHALLENGES_UNLOCKED saved as 3 (0
		// if never saved), buttons 1 to 3 unlock.
		if(PlayerPrefs.GetInt("CHALLENGES_UNLOCKED") >= int.Parse (gameObject.name.Substring(10)))
		{
			GetComponent<tk2dButton>().enabled = true;
			LockIcon.SetActive(false);
		}
	}
	
	public void SetThisChallenge()
	{
		Gameplay.IsAChallenge = true;
		// Static fields keep these values across the scene load.
		Gameplay.ChallengeNumber = int.Parse (gameObject.name.Substring(10));
		Gameplay.NoOfBalls = NoOfBalls;
		Gameplay.NoOfRuns = NoOfRuns;
		Gameplay.NoOfSixs = NoOfSixs;
		Gameplay.NoOfFours = NoOfFours;
		Application.LoadLevel("04_Gameplay");
	}
}
