// AdManager (Appodeal rewarded video). Not ADManager.cs: file names differing only in case collide on case-insensitive file systems.
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

/// <summary>
/// Rewarded video through the Appodeal SDK (AutoSceneLoader initialises the SDK with appKey).
/// Finished pays the reward, Skipped means closed before the end, Failed means no ad to show.
/// </summary>
public class AdManager : MonoBehaviour, IRewardedVideoAdListener
{
	// Placeholder: the real application key is not part of the sources.
	public static string appKey = "APPODEAL_APP_KEY_PLACEHOLDER";

	public static event System.Action onVideoAdShowFinished;
	public static event System.Action onVideoAdShowFailed;
	public static event System.Action onVideoAdShowSkipped;

	void Awake()
	{
		Appodeal.setRewardedVideoCallbacks(this);
	}

	/// <summary>
	/// Shows a rewarded video when one is loaded, else reports the failure at once.
	/// </summary>
	public void ShowVideoAds()
	{
		if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
		{
			Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
		else
		{
			RaiseFailed();
		}
	}

	#region Rewarded Video callback handlers
	public void onRewardedVideoFinished(double amount, string name)
	{
		if (onVideoAdShowFinished != null)
		{
			onVideoAdShowFinished();
		}
	}

	public void onRewardedVideoFailedToLoad()
	{
		RaiseFailed();
	}

	public void onRewardedVideoClosed(bool finished)
	{
		// A finished video has already paid out in onRewardedVideoFinished.
		if (!finished && onVideoAdShowSkipped != null)
		{
			onVideoAdShowSkipped();
		}
	}
	#endregion

	private void RaiseFailed()
	{
		if (onVideoAdShowFailed != null)
		{
			onVideoAdShowFailed();
		}
	}
}
