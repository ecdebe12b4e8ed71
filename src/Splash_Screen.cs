/*
 * Runs the launch splash: Start initializes tweening, the store, Plakc and AdMob, seeds saved
 * player totals on first launch, then starts the FadingScreen coroutine. That coroutine fades a
 * black overlay sprite out and back in three times, switching which logo is active while the
 * screen is black, then shows an interstitial and loads the intro scene.
 */
using UnityEngine;
using System.Collections;

public class Splash_Screen : MonoBehaviour {
    
    // Use this for initialization

    public tk2dSprite Fade;

    public GameObject NormetixLogo;
    public GameObject SoltemexLogo;
    public GameObject MarinatingLogo;

    void Start ()
    {
        Holoville.HOTween.HOTween.Init(true, true, true);
        Store.Init();

        PlakcDIGA.PlakcConsole.SetProductionMode(false);
        PlakcDIGA.Plakc.Instance.Init("YOUR_PLAKC_APP_KEY");
       
        AndroidAdMobController.instance.Init("YOUR_BANNER_AD_UNIT_ID");
        AndroidAdMobController.instance.SetInterstisialsUnitID("YOUR_INTERSTITIAL_AD_UNIT_ID");

        // The interstitial is requested here, several seconds before FadingScreen tries to show
        // it.
        AndroidAdMobController.Instance.LoadInterstitialAd();

        // CHALLENGES_UNLOCKED marks the first launch, so the totals are zeroed only once and later
        // launches keep their saved values.
        if (!PlayerPrefs.HasKey("CHALLENGES_UNLOCKED"))
        {
            PlayerPrefs.SetInt("CHALLENGES_UNLOCKED", 1);

            PlayerPrefs.SetInt("TOTAL_COINS", 0);
            PlayerPrefs.SetInt("TOTAL_CENTURIES", 0);
            PlayerPrefs.SetInt("TOTAL_RUNS", 0);
            PlayerPrefs.SetInt("TOTAL_SIXES", 0);
            PlayerPrefs.SetInt("TOTAL_FOURS", 0);
        } 


        ImmersiveMode.instance.EnableImmersiveMode();

        StartCoroutine("FadingScreen");
    }

    IEnumerator FadingScreen()
    {
        // Alpha drops by 0.01 per wait, about 100 steps, to reveal the logo; each wait lasts at
        // least one frame.
        for (float i = 1; i > 0; i-=0.01f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.75f);

        // Steps of 0.025 mean about 40 steps, so fading back to black is faster than the reveal.
        for (float i = 0; i < 1; i += 0.025f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }

        // The logos are swapped while the overlay is opaque, so the change is hidden.
        NormetixLogo.SetActive(false);
        SoltemexLogo.SetActive(true);

        for (float i = 1; i > 0; i -= 0.01f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.75f);

        for (float i = 0; i < 1; i += 0.025f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }

        SoltemexLogo.SetActive(false);
        MarinatingLogo.SetActive(true);

        for (float i = 1; i > 0; i -= 0.01f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.75f);

        for (float i = 0; i < 1; i += 0.025f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }

        AndroidAdMobController.Instance.ShowInterstitialAd();
        Application.LoadLevel("02_Intro_Screen");
    }
}
