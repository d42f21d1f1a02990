// Stand-in for the ironSource rewarded-video ad service, which is not rebuilt: no video is loaded
// and nothing is rewarded unless the host (a test) says so through the stand-in-only members.
using System;

public class IronSource
{
	public static IronSource Agent { get; } = new IronSource();

	/// <summary>Stand-in only: whether the ad network has a rewarded video loaded (set by the host).</summary>
	public static bool standInVideoLoaded;
	/// <summary>Stand-in only: how many rewarded videos the game started.</summary>
	public static int standInVideosShown;

	public bool isRewardedVideoAvailable()
	{
		return standInVideoLoaded;
	}

	/// <summary>Starts the loaded video, if any. Its reward comes only through the host's own call.</summary>
	public void showRewardedVideo()
	{
		if (standInVideoLoaded)
			standInVideosShown++;
	}
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

	/// <summary>Stand-in only: the ad network reports that the viewer earned the reward.</summary>
	public static void StandInReward(IronSourcePlacement placement)
	{
		if (onRewardedVideoAdRewardedEvent != null)
			onRewardedVideoAdRewardedEvent(placement);
	}
}
