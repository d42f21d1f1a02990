/// <summary>
/// Holds a shared, mutable screen name, starting as "MainMenu".
/// </summary>
public class SceneDivider
{
	public static string whichScreen = "MainMenu";
}
