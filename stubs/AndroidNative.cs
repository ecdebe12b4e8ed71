// Stand-in for the Android plug-in set (ads, Play Games sign-in, billing, dialogs, immersive mode),
// whose services can't run here. Each call prints one line; sign-in succeeds unless a test says
// otherwise, and billing answers every purchase unpaid and owns nothing unless a test's own call
// says otherwise.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : class, new()
{
	static T current;

	public static T instance
	{
		get { return current ?? (current = new T()); }
	}

	public static T Instance
	{
		get { return instance; }
	}

	/// <summary>A new launch starts from a new instance.</summary>
	public static void Renew()
	{
		current = null;
	}
}

public enum GADBannerSize { BANNER, SMART_BANNER }

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	public void Init(string bannerUnitId)
	{
		Console.WriteLine("[ads] init");
	}

	public void SetInterstisialsUnitID(string unitId)
	{
		Console.WriteLine("[ads] interstitial unit " + unitId);
	}

	public void LoadInterstitialAd()
	{
		Console.WriteLine("[ads] interstitial loaded");
	}

	public void ShowInterstitialAd()
	{
		Console.WriteLine("[ads] interstitial shown");
	}

	public void CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		Console.WriteLine("[ads] banner " + size);
	}
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnectionResult
{
	public int code;

	public bool IsSuccess
	{
		get { return code == 0; }
	}
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState State;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	/// <summary>Set by a test to make the next connections fail with this code; 0 succeeds.</summary>
	public static int FailureCode;

	public void Connect()
	{
		Console.WriteLine("[play] connect: " + (FailureCode == 0 ? "signed in" : "failed " + FailureCode));
		if (FailureCode == 0)
			State = GPConnectionState.STATE_CONNECTED;
		if (ActionConnectionResultReceived != null)
			ActionConnectionResultReceived(new GooglePlayConnectionResult { code = FailureCode });
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public readonly HashSet<string> Unlocked = new HashSet<string>();
	public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

	public void UnlockAchievementById(string id)
	{
		Console.WriteLine("[play] achievement " + id);
		Unlocked.Add(id);
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		Console.WriteLine("[play] score " + leaderboardId + " " + score);
		Scores[leaderboardId] = score;
	}

	public void ShowAchievementsUI()
	{
		Console.WriteLine("[play] achievements shown");
	}

	public void ShowLeaderBoardById(string leaderboardId)
	{
		Console.WriteLine("[play] leaderboard " + leaderboardId + " shown");
	}
}

public enum AndroidDialogResult { YES, NO }

public class AndroidDialog
{
	/// <summary>The dialog on the screen, which the host's dialog command answers.</summary>
	public static AndroidDialog Open;
	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Console.WriteLine("[dialog] " + title + " " + yes + "/" + no);
		return Open = new AndroidDialog();
	}

	public static void Answer(AndroidDialogResult result)
	{
		AndroidDialog dialog = Open;
		Open = null;
		Console.WriteLine("[dialog] " + result);
		if (dialog != null && dialog.ActionComplete != null)
			dialog.ActionComplete(result);
	}
}

public class AndroidMessage
{
	public static void Create(string title, string message)
	{
		Console.WriteLine("[message] " + title + ": " + message);
	}
}

public class PurchaseInfo
{
	public string SKU;
}

public class BillingResult
{
	public bool isSuccess;
	public PurchaseInfo purchase;
}

public class AndroidInventory
{
	/// <summary>What the player owns; nothing, unless a test's own call adds to it.</summary>
	public readonly HashSet<string> Owned = new HashSet<string>();

	public bool IsProductPurchased(string sku)
	{
		return Owned.Contains(sku);
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;
	public readonly AndroidInventory inventory = new AndroidInventory();

	/// <summary>Purchases go unpaid; only a test's own call sets this.</summary>
	public bool PurchasesPaid;

	public void loadStore(string licenseKey)
	{
		Console.WriteLine("[billing] store loaded");
	}

	public void addProduct(string sku)
	{
		Console.WriteLine("[billing] product " + sku);
	}

	public void purchase(string sku)
	{
		Console.WriteLine("[billing] purchase " + sku + (PurchasesPaid ? ": paid" : ": unpaid"));
		if (PurchasesPaid)
			inventory.Owned.Add(sku);
		if (ActionProductPurchased != null)
			ActionProductPurchased(new BillingResult { isSuccess = PurchasesPaid, purchase = new PurchaseInfo { SKU = sku } });
	}

	public void consume(string sku)
	{
		bool owned = inventory.Owned.Remove(sku);
		Console.WriteLine("[billing] consume " + sku + (owned ? "" : ": not owned"));
		if (ActionProductConsumed != null)
			ActionProductConsumed(new BillingResult { isSuccess = owned, purchase = new PurchaseInfo { SKU = sku } });
	}
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
	public void EnableImmersiveMode()
	{
		Console.WriteLine("[screen] immersive mode");
	}
}
