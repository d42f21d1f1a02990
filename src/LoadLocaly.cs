using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


public class LoadLocaly : MonoBehaviour
{
		
		private int howManyFunForAllApps;
		/// <summary>
		/// Never cleared here, so once set, the message appears each time its screen is entered.
		/// </summary>
		private bool errorLoadingMoreApps = false;
		private bool errorLoadingGrownUps = false;
		
		public ImagePlacer imagePlacer;
		public GrownUpsManager grownUpsStuffManager;
		public Button buttonForReturningForGrownUps;
		public Button buttonForReturning;
		public SpriteRenderer moreAppsImage;
		
		
		
		public void Begin (string xmlURL)
		{	
				int which = xmlURL.LastIndexOf ('/');
				// Same last-segment rule LoadFromInternet uses when saving, so "x/y/feed.xml"
				// finds "feed.xml".
				string XMLfileName = xmlURL.Substring (which + 1);		
				if (File.Exists (Application.persistentDataPath + "/old/" + XMLfileName)) {
						XMLParser parser = new XMLParser ();
						parser.ParseLinks (Application.persistentDataPath + "/old/" + XMLfileName);
						
						List<string> imageList = parser.images;
						List<string> imageLinks = parser.imageLinks;
						howManyFunForAllApps = parser.howManyFunForAllApps;
						string link = parser.moreAppsLink;
						// Saved files are named by their last URL segment, so the button link and
						// every image URL are reduced to that name.
						which = link.LastIndexOf ('/');
						link = link.Substring (which + 1);
						for (int i = 0; i < imageList.Count; i++) {
								which = imageList [i].LastIndexOf ('/');
								// Entries are replaced in place in the list taken from the parser.
								imageList [i] = imageList [i].Substring (which + 1);
						}
						StartCoroutine (DownloadItems (link, imageList, imageLinks));
				} else {
						errorLoadingMoreApps = true;
				}
		}
		
		public void BeginForGronwUps (string xmlURLForGrownUps)
		{				
				int which = xmlURLForGrownUps.LastIndexOf ('/');
				string XMLfileNameForGrownUps = xmlURLForGrownUps.Substring (which + 1);				
				if (File.Exists (Application.persistentDataPath + "/oldGrownUps/" + XMLfileNameForGrownUps)) {
						XMLParser parser = new XMLParser ();
						parser.ParseForGrownUps (Application.persistentDataPath + "/oldGrownUps/" + XMLfileNameForGrownUps);
						grownUpsStuffManager.grownUpsTitle = parser.grownUpsTitle;
						grownUpsStuffManager.grownUpsContent = parser.grownUpsContent;
						grownUpsStuffManager.grownUpsIOS = parser.grownUpsIOS;
						grownUpsStuffManager.grownUpsGoogle = parser.grownUpsGoogle;	
						grownUpsStuffManager.grownUpsAmazon = parser.grownUpsAmazon;		
						grownUpsStuffManager.grownUpsWP8 = parser.grownUpsWP8;				
						grownUpsStuffManager.LoadGrownUps ();
				} else {
						errorLoadingGrownUps = true;
						// No saved copy exists: the manager is told, and the flag makes Update
						// show the message.
						grownUpsStuffManager.NoInternetAndBackup ();
				}
		}
		
		private void OnMessageCloseForGrownUps ()
		{
				buttonForReturningForGrownUps.OnPressAction ();
		}
		
		private void OnMessageClose ()
		{
				buttonForReturning.OnPressAction ();
		}
		
		private IEnumerator DownloadItems (string MoreAppsLink, List<string> urls, List<string> links)
		{
				bool error = false;
				if (!MoreAppsLink.Equals (string.Empty)) {
						WWW tmpWWW = new WWW ("file:///" + Application.persistentDataPath + "/old/" + MoreAppsLink);
						yield return tmpWWW;
						if (!string.IsNullOrEmpty (tmpWWW.error)) {
								error = true;
								print ("error loading");
						} else {
								moreAppsImage.sprite = Sprite.Create (tmpWWW.texture, new Rect (0, 0, tmpWWW.texture.width, tmpWWW.texture.height), new Vector2 (0.5f, 0.5f));
								MoreAppsButton.needMoreAppsButton = true;
						}
				}
				// Cleared before the loop, so only the saved images end up placed.
				imagePlacer.CleanDrawPlace ();
				for (int i = 0; i < urls.Count; i++) {
						WWW tmpWWW = new WWW ("file:///" + Application.persistentDataPath + "/old/" + urls [i]);
						yield return tmpWWW;
						// A missing image sets error but later images are still added; Redraw is
						// then skipped and the message shown instead.
						if (!string.IsNullOrEmpty (tmpWWW.error)) {
								error = true;
								print ("error loading");
						} else {
								// Names were already reduced in Begin, so LastIndexOf returns -1
								// and the whole name is kept.
								int which = urls [i].LastIndexOf ('/');
								string fileName = urls [i].Substring (which + 1);
								Texture2D tex = tmpWWW.texture;
								imagePlacer.imageList.Add (tex);
								imagePlacer.imageNames.Add (fileName);
								// links[i] requires links to be at least as long as urls.
								imagePlacer.imageUrls.Add (links [i]);
						}		
				}
				if (!error) {
						imagePlacer.howManyFunForAllApps = howManyFunForAllApps;
						imagePlacer.Redraw ();
				} else {
						errorLoadingMoreApps = true;
				}
		}
		
		
		private void Update ()
		{
				// && binds tighter than ||: the message is shown only on the screen whose load
				// failed.
				if (SceneDivider.whichScreen.Equals ("MoreApps") && errorLoadingMoreApps || SceneDivider.whichScreen.Equals ("GrownUps") && errorLoadingGrownUps) {
						ShowMessage ();
				} else {
						// Reset when off that screen, so the message appears again when the user
						// returns to it.
						isShowingMessageNow = false;
				}
		}
		
		private bool isShowingMessageNow = false;
		
		/// <summary>
		/// The message is created once per visit, and its OnComplete handler is chosen by the
		/// screen shown at that moment.
		/// </summary>
		private void ShowMessage ()
		{
				if (!isShowingMessageNow) {
						isShowingMessageNow = true;
						MobileNativeMessage 
								message = new MobileNativeMessage
								("No internet connection",
										"Sorry, you have no internet connection and previous page version is unavailable.",
										"Return");
						if (SceneDivider.whichScreen.Equals ("GrownUps")) {
								message.OnComplete += OnMessageCloseForGrownUps;
						} else {
								message.OnComplete += OnMessageClose;
						}
				}
		
		}
}
