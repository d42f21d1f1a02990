/// <summary>
/// What the menus hand on to the next scene: the level the "Loading" scene opens, the chosen
/// character (1 boy, 2 girl, 3 cat, 4 dog), the bath's mode, and what has been downloaded.
/// </summary>
public static class NextLevelName
{
	public static string nextLevelName = "";
	public static int character;
	public static bool bathMode;
	public static bool isDownloadedMoreApps;
	public static bool isDownloadedGrownUps;
}
