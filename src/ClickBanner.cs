using System;

/// <summary>
/// One paid or free app of the more-apps JSON: its banner picture and its store links, the second
/// for players who came from a bought campaign (MoreAppsInfo.BougthUserMedium).
/// </summary>
[Serializable]
public class ClickBanner
{
	public string ClickUrl;
	public string ClickUrl_Bougth;
	public string ImageUrl;
}
