/// <summary>
/// Whether the menu shows its "more apps" button: set once the more-apps page has something to show
/// (LoadFromInternet, LoadLocaly); DriveInMenuObjects drives that button in only then.
/// </summary>
public class MoreAppsButton
{
	public static bool needMoreAppsButton = false;
}
