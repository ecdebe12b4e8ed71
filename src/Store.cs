/*
 * Runs an Android coin store screen: on start it shows the saved coin total, drives interstitial
 * and banner ads, and fades in from black. Purchase methods ask the purchase manager to buy one of
 * six coin packs, and the static purchase event comes back to OnProductPurchased, which consumes
 * the pack, adds its coins to TOTAL_COINS in PlayerPrefs and refreshes both labels. The handlers
 * are attached only while the component is enabled. The static helpers register the same six
 * product IDs and consume leftover purchases.
 */
using UnityEngine;
using System.Collections;

public class Store : MonoBehaviour
{
    /// <summary>
    /// Full-screen sprite whose alpha FadingScreen lowers from 1 toward 0.
    /// </summary>
    public tk2dSprite Fade;

    /// <summary>
    /// CoinsText and CoinsBText both show the TOTAL_COINS value and are always set together.
    /// </summary>
    public tk2dTextMesh CoinsText;
    public tk2dTextMesh CoinsBText;

    // Use this for initialization
    void Start()
    {
        // PlayerPrefs.GetInt returns 0 when TOTAL_COINS was never saved, so a first run shows 0.
        CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
        CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();

        AndroidAdMobController.Instance.ShowInterstitialAd();
        AndroidAdMobController.Instance.LoadInterstitialAd();

        AndroidAdMobController.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);

        // Started by name, so stopping it early needs StopCoroutine with the same string.
        StartCoroutine("FadingScreen");
    }

    public static void Init()
    {
        AndroidInAppPurchaseManager.Instance.loadStore("YOUR_GOOGLE_PLAY_LICENSE_KEY");
    }

    /// <summary>
    /// Registers all six coin pack IDs, then consumes any pack the inventory still reports as
    /// purchased so it can be bought again. Consuming here adds no coins; only OnProductPurchased
    /// changes TOTAL_COINS.
    /// </summary>
    public static void CheckunfinishedTransactions()
    {
        AndroidInAppPurchaseManager.instance.addProduct("com.normetix.bcl.coinpack100");
        AndroidInAppPurchaseManager.instance.addProduct("com.normetix.bcl.coinpack250");
        AndroidInAppPurchaseManager.instance.addProduct("com.normetix.bcl.coinpack500");
        AndroidInAppPurchaseManager.instance.addProduct("com.normetix.bcl.coinpack800");
        AndroidInAppPurchaseManager.instance.addProduct("com.normetix.bcl.coinpack1000");
        AndroidInAppPurchaseManager.instance.addProduct("com.normetix.bcl.coinpack1500");

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.normetix.bcl.coinpack100"))
        {
            AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack100");
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.normetix.bcl.coinpack250"))
        {
            AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack250");
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.normetix.bcl.coinpack500"))
        {
            AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack500");
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.normetix.bcl.coinpack800"))
        {
            AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack800");
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.normetix.bcl.coinpack1000"))
        {
            AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack1000");
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased("com.normetix.bcl.coinpack1500"))
        {
            AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack1500");
        }
    }

    /// <summary>
    /// Subscribing here and removing the same handlers in OnDisable keeps the static events from
    /// calling this component while it is disabled or after it is destroyed.
    /// </summary>
    void OnEnable()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
    }


    void OnDisable()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;
    }

    /// <summary>
    /// Lowers alpha by 0.01 per step with a 0.01 second wait, so about 100 steps; each wait lasts
    /// at least one frame, so at 30 fps the fade takes over three seconds.
    /// </summary>
    IEnumerator FadingScreen()
    {
        for (float i = 1; i > 0; i -= 0.01f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
        }
    }

    void Btn_Back()
    {
        // Loads by scene name, which Unity requires to be in the build settings.
        Application.LoadLevel("02_Intro_Screen");
    }

    /// <summary>
    /// Each purchase method only starts the buy; coins are granted later when
    /// ActionProductPurchased reaches OnProductPurchased.
    /// </summary>
    void PurchaseCoinPack100()
    {
        AndroidInAppPurchaseManager.Instance.purchase("com.normetix.bcl.coinpack100");
    }

    void PurchaseCoinPack250()
    {
        AndroidInAppPurchaseManager.Instance.purchase("com.normetix.bcl.coinpack250");
    }

    void PurchaseCoinPack500()
    {
        AndroidInAppPurchaseManager.Instance.purchase("com.normetix.bcl.coinpack500");
    }

    void PurchaseCoinPack800()
    {
        AndroidInAppPurchaseManager.Instance.purchase("com.normetix.bcl.coinpack800");
    }

    void PurchaseCoinPack1000()
    {
        AndroidInAppPurchaseManager.Instance.purchase("com.normetix.bcl.coinpack1000");
    }

    void PurchaseCoinPack1500()
    {
        AndroidInAppPurchaseManager.Instance.purchase("com.normetix.bcl.coinpack1500");
    }

    /// <summary>
    /// Failed results are ignored entirely. For a success, the SKU picks the pack: consume it, add
    /// its size to the saved total, then refresh both labels. Example: a saved total of 40 plus a
    /// 250 pack stores 290 and both labels show 290.
    /// </summary>
    void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            if (result.purchase.SKU == "com.normetix.bcl.coinpack100")
            {
                // Consuming the pack lets the same SKU be bought again; without it the store would
                // still count it as owned.
                AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack100");

                // Reads the saved total and writes it back increased by the pack size; the ID
                // string and the amount must be kept in step for each pack.
                PlayerPrefs.SetInt("TOTAL_COINS", PlayerPrefs.GetInt("TOTAL_COINS") + 100);

                CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
                CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
            }
            else if (result.purchase.SKU == "com.normetix.bcl.coinpack250")
            {
                AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack250");

                PlayerPrefs.SetInt("TOTAL_COINS", PlayerPrefs.GetInt("TOTAL_COINS") + 250);

                CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
                CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
            }
            else if (result.purchase.SKU == "com.normetix.bcl.coinpack500")
            {
                AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack500");

                PlayerPrefs.SetInt("TOTAL_COINS", PlayerPrefs.GetInt("TOTAL_COINS") + 500);

                CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
                CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
            }
            else if (result.purchase.SKU == "com.normetix.bcl.coinpack800")
            {
                AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack800");

                PlayerPrefs.SetInt("TOTAL_COINS", PlayerPrefs.GetInt("TOTAL_COINS") + 800);

                CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
                CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
            }
            else if (result.purchase.SKU == "com.normetix.bcl.coinpack1000")
            {
                AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack1000");

                PlayerPrefs.SetInt("TOTAL_COINS", PlayerPrefs.GetInt("TOTAL_COINS") + 1000);

                CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
                CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
            }
            else if (result.purchase.SKU == "com.normetix.bcl.coinpack1500")
            {
                AndroidInAppPurchaseManager.instance.consume("com.normetix.bcl.coinpack1500");

                PlayerPrefs.SetInt("TOTAL_COINS", PlayerPrefs.GetInt("TOTAL_COINS") + 1500);

                CoinsBText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
                CoinsText.text = PlayerPrefs.GetInt("TOTAL_COINS").ToString();
            }

            // Shown after any successful result, including a SKU matched by none of the branches
            // above, in which case no coins were added.
            AndroidMessage.Create("Purchase Complete", "Coins added");
        }
    }

    /// <summary>
    /// Subscribed in OnEnable but does nothing; consumption needs no follow-up here.
    /// </summary>
    static void OnProductConsumed(BillingResult result)
    {
    }
}
