using UnityEngine;

/// <summary>
/// The for-parents page of the XML catalogue: LoadFromInternet or LoadLocaly sets the texts and the
/// review addresses, then LoadGrownUps shows them. The rate button opens the review page of the
/// store the game was built for (the "amazon" pref) behind the parental gate.
/// </summary>
public class GrownUpsManager : MonoBehaviour
{
	public string grownUpsTitle;
	public string grownUpsContent;
	public string grownUpsIOS;
	public string grownUpsGoogle;
	public string grownUpsAmazon;
	public string grownUpsWP8;

	public TextMesh title;
	public TextMesh content;
	public ButtonLockEnabler rateButton;

	public void LoadGrownUps ()
	{
		title.text = grownUpsTitle;
		content.text = grownUpsContent;
		rateButton.url = PlayerPrefs.GetInt ("amazon", 0) == 1 ? grownUpsAmazon : grownUpsGoogle;
		rateButton.gameObject.SetActive (true);
	}

	/// <summary>
	/// Neither a download nor a saved copy: the page stays empty and LoadLocaly tells the player.
	/// </summary>
	public void NoInternetAndBackup ()
	{
		title.text = string.Empty;
		content.text = string.Empty;
		rateButton.gameObject.SetActive (false);
	}
}
