/// <summary>
/// The newsletter's answers, each shown by the subscribe button's child "Text" + name. The loops
/// that hide them run from NoInternet up to Done (MoreAppsIOS) or EmailIncorrect (GrownUps).
/// </summary>
public enum SubscribeState
{
	NoInternet,
	BadEmail,
	Sending,
	Subscribed,
	Done,
	EmailIncorrect
}
