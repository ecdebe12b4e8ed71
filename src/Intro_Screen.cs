/*
 * Drives the main menu: it shows saved coins, fades in from black, and asks before quitting on
 * Escape. Half a second after start it signs in to Google Play, and once connected it unlocks
 * achievements from saved totals. Choosing a mode slides the BuildTeam panel to a team page, then
 * to a character page. Picking a character stores team and player names in statics for Gameplay
 * and loads the next scene. PageIndex (0 menu, 1 team, 2 character) tells the back button how far
 * to slide back.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Intro_Screen : MonoBehaviour {
	
	public Transform BuildTeam;
	public GameObject BackBtn;
	public tk2dSprite BG1;
	public tk2dSpriteCollection PlayerCollection;
	public tk2dSprite Fade;
	public tk2dSprite PlayerSelect1;
	public tk2dSprite PlayerSelect2;
	public tk2dSprite PlayerSelect3;
	public tk2dTextMesh Coins_text;
	public tk2dTextMesh CoinsB_text;
	public tk2dTextMesh Tip_text;
	public tk2dTextMesh [] PlayerSelectName;
	
	
	int PageIndex;
	bool IsChallengeSelected;
	static public string SelectedTeamName;
	static public string SelectedPlayerName;
	private bool IsExitasked = false;
	
	// Use this for initialization
	void Start () {
		
		
		SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.BANNER);
		
		// Both text meshes show the same saved total, 0 if no coins were ever stored.
		Coins_text.text = CoinsB_text.text =PlayerPrefs.GetInt("TOTAL_COINS").ToString();
		
		StartCoroutine("FadingScreen");
		
		IsChallengeSelected = false;
		PageIndex = 0;
		
		Store.CheckunfinishedTransactions();
		Invoke ("ShowLogin",0.5f);
	}
	
	void ShowLogin()
	{
		// The handler is attached before Connect so the result is not missed, and it removes
		// itself after one result.
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		SA_Singleton<GooglePlayConnection>.Instance.Connect();
	}
	
	void ActionConnectionResultReceived (GooglePlayConnectionResult result)
	{
		// The checks are independent thresholds: TOTAL_RUNS of 1200 unlocks the 500 and 1000 run
		// achievements but not the 5000 one.
		if(result.IsSuccess)
		{
			if(PlayerPrefs.GetInt("TOTAL_RUNS") >= 500)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQBg");
			}
			if(PlayerPrefs.GetInt("TOTAL_RUNS") >= 1000)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQBw");
			}
			if(PlayerPrefs.GetInt("TOTAL_RUNS") >= 5000)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQCA");
			}
			if(PlayerPrefs.GetInt("TOTAL_SIXES") >= 50)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQCQ");
			}
			if(PlayerPrefs.GetInt("TOTAL_SIXES") >= 100)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQCg");
			}
			if(PlayerPrefs.GetInt("TOTAL_FOURS") >= 50)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQCw");
			}
			if(PlayerPrefs.GetInt("TOTAL_FOURS") >= 100)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQDA");
			}
			// Gameplay.ChallengeNumber holds the challenge last chosen since the app started, 0
			// before any.
			if(Gameplay.ChallengeNumber >= 5)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQDQ");
			}
			if(Gameplay.ChallengeNumber >= 15)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQDg");
			}
			if(Gameplay.ChallengeNumber >= 32)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQDw");
			}
			if(PlayerPrefs.GetInt("TOTAL_CENTURIES") >= 1)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQAw");
			}
			if(PlayerPrefs.GetInt("TOTAL_CENTURIES") >= 5)
			{
				SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById("CgkIid_U6e0XEAIQBA");
			}
			
			
		} else
		{
			Debug.Log("Cnnection failed with code: " + result.code);
		}
		
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
	}
	
	IEnumerator FadingScreen(){
		float i=1;
		while(i>0){
			Fade.color = new Color(0,0,0,i);
			yield return new WaitForSeconds(0.01f);
			i -= .01f;
		}
	}
	
	void Update () {
		// GetKey stays true every frame the key is held, so IsExitasked keeps a single dialog open
		// until it is answered.
		if (Input.GetKey(KeyCode.Escape) && IsExitasked==false)
		{
			IsExitasked = true;
			AndroidDialog dialog = AndroidDialog.Create("Do you want to quit ?", string.Empty, "Yes", "No");
			dialog.ActionComplete += OnDialogClose;
		}
	}
	
	private void OnDialogClose (AndroidDialogResult obj)
	{
		// Cleared on either answer, so Escape can ask again after No.
		IsExitasked=false;
		switch (obj)
		{
		case AndroidDialogResult.YES:
			Application.Quit();
			break;
			
		case AndroidDialogResult.NO:
			break;
			
		}
	}
	
	void Btn_Endless()
	{
		Gameplay.IsAChallenge = false;
		IsChallengeSelected = false;
		StartCoroutine("ShowSelectTeam");
		Tip_text.text = "Tip: Get 20 Coins for each 100 runs you score";
	}
	
	void Btn_Challenges()
	{
		// SelectCharacters reads IsChallengeSelected to load either the challenge list or endless
		// gameplay.
		IsChallengeSelected = true;
		Gameplay.IsAChallenge = true;
		StartCoroutine("ShowSelectTeam");
		Tip_text.text = "Tip: Time your shot well to score more";
	}
	
	
	void Btn_Achievement()
	{
		// When signed out, the press only starts sign-in. The achievements screen opens on a later
		// press once connected.
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
		{
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			SA_Singleton<GooglePlayConnection>.Instance.Connect();
		}
		else
			SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
	}
	
	void Btn_Leaderboard()
	{
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
		{
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			SA_Singleton<GooglePlayConnection>.Instance.Connect();
		}
		else
			SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoardById("CgkIid_U6e0XEAIQAg");
	}
	
	void Btn_Store()
	{
		Application.LoadLevel("05_Store");
	}
	
	IEnumerator ShowSelectTeam()
	{
		BackBtn.SetActive(true);
		
		PageIndex = 1;
		
		// The move is -4 relative to the current position, one page left; SelectCharacter moves
		// one more page the same way.
		HOTween.To(BuildTeam, 1.0f, new TweenParms().Prop("localPosition", new Vector3(-4f,0f,0f),true).Ease(EaseType.EaseInOutCirc));
		for(float i=0.0f; i<=1.0f; i+=0.05f)
		{
			BG1.color = new Color(BG1.color.r,BG1.color.g,BG1.color.b,i);
			yield return new WaitForSeconds(0.01f);
		}
		// Float steps of 0.05 may stop just short of 1, so the alpha is set exactly afterwards.
		BG1.color = new Color(BG1.color.r,BG1.color.g,BG1.color.b,1.0f);
	}
	
	
	void SelectCharacter()
	{
		int i = 0;
		PageIndex = 2;
		// Resets to the two-slot layout each time, because an earlier DD visit may have moved the
		// slots and shown the third.
		PlayerSelect1.transform.localPosition = new Vector3(-0.55f, PlayerSelect1.transform.localPosition.y, PlayerSelect1.transform.localPosition.z);
		PlayerSelect2.transform.localPosition = new Vector3(0.55f, PlayerSelect2.transform.localPosition.y, PlayerSelect2.transform.localPosition.z);
		PlayerSelect3.gameObject.SetActive(false);
		
		foreach(tk2dSpriteDefinition td in PlayerCollection.spriteCollection.spriteDefinitions)
		{
			// Matching definitions are taken in collection order. The first two fill slots 1 and
			// 2, and later ones are used only for DD, which switches to three columns. Shown names
			// drop the first three characters of the sprite name.
			if(td.name.Contains(SelectedTeamName))
			{
				if(i==0)
				{
					PlayerSelect1.SetSprite(td.name);
					PlayerSelectName[0].text = td.name.Substring(3);
				}
				else if(i==1)
				{
					PlayerSelect2.SetSprite(td.name);
					PlayerSelectName[1].text = td.name.Substring(3);
				}
				else if(SelectedTeamName=="DD")
				{
					PlayerSelect1.transform.localPosition = new Vector3(-0.7f, PlayerSelect1.transform.localPosition.y, PlayerSelect1.transform.localPosition.z);
					PlayerSelect2.transform.localPosition = new Vector3(0.0f, PlayerSelect2.transform.localPosition.y, PlayerSelect2.transform.localPosition.z);
					PlayerSelect3.gameObject.SetActive(true);
					PlayerSelect3.SetSprite(td.name);
					PlayerSelectName[2].text = td.name.Substring(3);
				}
				
				i++;
			}
		}
		
		
		HOTween.To(BuildTeam, 1.0f, new TweenParms().Prop("localPosition", new Vector3(-4f,0f,0f),true).Ease(EaseType.EaseInOutCirc));
	}
	
	void SelectTeam(string TeamName)
	{
		SelectedTeamName = TeamName;
		SelectCharacter();
	}
	
	void SelectCharacters(string index)
	{
		// index is a slot number string, 0 to 2. The shown name becomes the sprite prefix Gameplay
		// uses, so it must match that team's sprites.
		SelectedPlayerName = PlayerSelectName[int.Parse(index)].text;
		SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
		SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
		if(IsChallengeSelected)
			Application.LoadLevel("03_Challenges_Screen");
		else Application.LoadLevel("04_Gameplay");
	}
	
	IEnumerator BackBtnPressed()
	{
		// From the team page, the panel slides back +4 to the menu and the backdrop fades out.
		// From the character page, it slides back to the team page. On the menu page nothing
		// happens.
		if(PageIndex == 1)
		{
			PageIndex = 0;
			BackBtn.SetActive(false);
			HOTween.To(BuildTeam, 0.3f, new TweenParms().Prop("localPosition", new Vector3(4f,0f,0f),true).Ease(EaseType.EaseInCirc));
			for(float i=1.0f; i>=0.0f; i-=0.05f)
			{
				BG1.color = new Color(BG1.color.r,BG1.color.g,BG1.color.b,i);
				yield return new WaitForSeconds(0.01f);
			}
			BG1.color = new Color(BG1.color.r,BG1.color.g,BG1.color.b,0.0f);
		}
		else if(PageIndex == 2)
		{
			PageIndex = 1;
			HOTween.To(BuildTeam, 1.0f, new TweenParms().Prop("localPosition", new Vector3(4f,0f,0f),true).Ease(EaseType.EaseInOutCirc));
		}
	}
}
