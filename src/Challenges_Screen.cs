/*
 * Shows the challenge list as a horizontal panel of pages 4 units apart, fading in from black and
 * opening on the page that holds the last chosen challenge. Arrow buttons and horizontal swipes
 * call the same page methods. Each tweens the panel by one page, then sets arrow visibility from
 * the panel's new position.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Challenges_Screen : MonoBehaviour {
	
	
	public tk2dSprite Fade;
	public GameObject Panel;
	public GameObject LeftArrow;
	public GameObject RightArrow;
	
	
	// Use this for initialization
	void Start () {
		Fade.gameObject.SetActive(true);
		StartCoroutine("FadingScreen");
		
		LeftArrow.SetActive(false);
		
		SA_Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
		SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
		
		SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
		
		
		// Eight challenges per page: 9–16 open at x = -4, 17–24 at -8, and 25 and up at -12. That
		// is the last page, so the right arrow is hidden there; lower numbers keep the panel's
		// scene position.
		if(Gameplay.ChallengeNumber >= 9 && Gameplay.ChallengeNumber <= 16)
		{
			Panel.transform.localPosition = new Vector3(-4f,0f,0f);
			LeftArrow.SetActive(true);
		}
		else if(Gameplay.ChallengeNumber >= 17 && Gameplay.ChallengeNumber <= 24)
		{
			Panel.transform.localPosition = new Vector3(-8f,0f,0f);
			LeftArrow.SetActive(true);
		}
		else if(Gameplay.ChallengeNumber >= 25)
		{
			Panel.transform.localPosition = new Vector3(-12f,0f,0f);
			LeftArrow.SetActive(true);
			RightArrow.SetActive(false);
		}
		
		// Gesture's event is static, so OnDisable removes this handler to stop calls into a screen
		// that is gone.
		Gesture.onSwipeE += HandleonSwipeE;
	}
	
	void OnDisable()
	{
		Gesture.onSwipeE -= HandleonSwipeE;
	}
	
	private void HandleonSwipeE (SwipeInfo sw)
	{
		if (sw.direction.x > 0)
		{
			if(Panel.transform.position.x < -1)
			{
				Btn_PreviousPage();
			}
		}
		else if(sw.direction.x < 0)
		{
			if(Panel.transform.position.x > -9)
			{
				Btn_NextPage();
			}
		}
	}
	
	/// <summary>
	/// Lowers the overlay alpha from 1 by 0.01 per wait, about 100 steps, so the fade takes at
	/// least one second.
	/// </summary>
	IEnumerator FadingScreen(){
		float i=1;
		while(i>0){
			Fade.color = new Color(0,0,0,i);
			yield return new WaitForSeconds(0.01f);
			i -= .01f;
		}
	}
	
	void Btn_Back()
	{
		Application.LoadLevel("02_Intro_Screen");
	}
	
	void Btn_NextPage()
	{
		// Moves are relative (-4 per page), so a move is refused while a tween runs, which keeps
		// pages aligned. The x > -9 test allows moves from 0, -4 and -8, so the panel stops at
		// -12.
		if(Panel.transform.localPosition.x > -9 && !HOTween.IsTweening(Panel.transform))
		{
			HOTween.To(Panel.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-4f,0f,0f),true).Ease(EaseType.EaseInQuart).OnComplete( delegate
			                                                                                                                                               {
				RightArrow.SetActive(Panel.transform.localPosition.x > -9);
			} ) );
		}
		LeftArrow.SetActive(true);
	}
	
	void Btn_PreviousPage()
	{
		if(Panel.transform.localPosition.x < -1 && !HOTween.IsTweening(Panel.transform))
		{
			HOTween.To(Panel.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(4f,0f,0f),true).Ease(EaseType.EaseInQuart).OnComplete( delegate
			                                                                                                                                               {
				// Back at x = 0 the left arrow hides, because there is no earlier page.
				LeftArrow.SetActive(Panel.transform.localPosition.x < -1);
			} ) );
		}
		RightArrow.SetActive(true);
	}
}
