using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays out the more-apps page of the XML catalogue. LoadFromInternet or LoadLocaly fills the three
/// parallel lists (picture, file name, store link; the catalogue's header first), then Redraw puts
/// one banner per picture under this object: the header on top, the "Fun for All" apps in rows
/// below it, the other apps from a new row on. A banner is a copy of bannerTemplate, whose
/// ButtonLockEnabler opens the banner's store link behind the parental gate.
/// </summary>
public class ImagePlacer : MonoBehaviour
{
	public List<Texture2D> imageList = new List<Texture2D> ();
	public List<string> imageNames = new List<string> ();
	public List<string> imageUrls = new List<string> ();
	public int howManyFunForAllApps;

	public GameObject bannerTemplate;
	public int columns = 2;
	public Vector2 spacing = new Vector2 (3f, 2.5f);

	private List<GameObject> banners = new List<GameObject> ();

	/// <summary>
	/// Removes the banners and empties the lists, before a new set of pictures is added.
	/// </summary>
	public void CleanDrawPlace ()
	{
		RemoveBanners ();
		imageList.Clear ();
		imageNames.Clear ();
		imageUrls.Clear ();
	}

	public void Redraw ()
	{
		RemoveBanners ();
		int row = 0;
		int column = 0;
		for (int i = 0; i < imageList.Count; i++) {
			if (i > 0) {
				// The first app, and the first app after the "Fun for All" ones, start a new row.
				if (i == 1 || i == howManyFunForAllApps + 1 || column == columns) {
					row++;
					column = 0;
				}
			}
			float x = i == 0 ? 0f : (column - (columns - 1) / 2f) * spacing.x;
			PlaceBanner (i, new Vector3 (x, -row * spacing.y, 0f));
			if (i > 0)
				column++;
		}
	}

	private void PlaceBanner (int i, Vector3 localPosition)
	{
		GameObject banner = Instantiate (bannerTemplate, transform);
		banner.name = imageNames [i];
		banner.transform.localPosition = localPosition;
		Texture2D texture = imageList [i];
		Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		banner.GetComponent<SpriteRenderer> ().sprite = sprite;
		banner.GetComponent<BoxCollider2D> ().size = sprite.bounds.size;
		banner.GetComponent<ButtonLockEnabler> ().url = imageUrls [i];
		banner.SetActive (true);
		banners.Add (banner);
	}

	private void RemoveBanners ()
	{
		foreach (GameObject banner in banners) {
			Destroy (banner);
		}
		banners.Clear ();
	}
}
