/*
 * Downloads a feed's XML into a staging folder, parses it, and for more-apps then downloads the
 * button image and every listed image into ImagePlacer. When everything succeeds, the staging
 * folder replaces the saved copy and a static NextLevelName flag is set. On any failure, the
 * staging folder is emptied and LoadLocaly.Begin or BeginForGronwUps takes over with the saved
 * copy. More-apps loads in two stages (XML, then images), while grown-ups needs only the XML.
 * Update shows a preloader while the load matching the current screen is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class LoadFromInternet : MonoBehaviour
{
		
		/// <summary>
		/// Read from the feed in ParseXML and held until AfterImageDownload, because the images
		/// download in between.
		/// </summary>
		private int howManyFunForAllApps;
		/// <summary>
		/// Kept so every failure path can hand the same URL to LoadLocaly.Begin.
		/// </summary>
		private string xmlURL;
		/// <summary>
		/// Text after the last '/', e.g. "x/y/feed.xml" gives "feed.xml"; a URL with no '/' gives
		/// LastIndexOf -1, so the whole string is kept.
		/// </summary>
		private string XMLfileName;
		private string xmlURLForGrownUps;
		private string XMLfileNameForGrownUps;
		
		public ImagePlacer imagePlacer;	
		public SpriteRenderer moreAppsImage;
		public GrownUpsManager grownUpsStuffManager;	
		/// <summary>
		/// Read each frame by Update to decide whether the preloader is shown.
		/// </summary>
		private bool isLoadingNowMoreApps = false;
		private bool isLoadingNowGrownUps = false;
		
		
		/// <summary>
		/// Stage one: the empty button link and needToSaveToFile false make DownloadItems fetch
		/// only the XML. AfterXMLDownload then calls ParseXML, which starts stage two.
		/// </summary>
		public void Begin (string xmlURL)
		{
				this.xmlURL = xmlURL;
				int which = xmlURL.LastIndexOf ('/');
				XMLfileName = xmlURL.Substring (which + 1);
				
				StartLoadingMoreApps ();
				
				// Emptied first so leftovers from an earlier failed run are not copied into old on
				// success.
				DeleteDownloadedFiles ("new");
				List<string> imageList = new List<string> ();
				imageList.Add (xmlURL);
				StartCoroutine (DownloadItems (string.Empty, imageList, null, AfterXMLDownload, false));
		}
		
		public void BeginForGronwUps (string xmlURLForGrownUps)
		{
				this.xmlURLForGrownUps = xmlURLForGrownUps;
				int which = xmlURLForGrownUps.LastIndexOf ('/');
				XMLfileNameForGrownUps = xmlURLForGrownUps.Substring (which + 1);
				
				StartLoadingGrownUps ();
				
				DeleteDownloadedFiles ("newGrownUps");
				List<string> imageList = new List<string> ();
				imageList.Add (xmlURLForGrownUps);
				StartCoroutine (DownloadItemsForGrownUps (imageList, AfterXMLDownloadForGrownUps));
		}
		
		/// <summary>
		/// Grown-ups counterpart of DownloadItems' URL loop, saving into newGrownUps; a single call
		/// is enough because the XML holds all the content.
		/// </summary>
		private IEnumerator DownloadItemsForGrownUps (List<string> urls, FileDownloader.AfterDownloadDelegate theDelegate)
		{
				bool error = false;
				for (int i = 0; i < urls.Count; i++) {
						WWW tmpWWW = new WWW (urls [i]);
						float timer = 0.0f;
						// Elapsed time is summed from Time.deltaTime each frame until it passes 10
						// seconds.
						float timeOut = 10.0f;
						while (!tmpWWW.isDone) {
								if (timer > timeOut) {
										error = true;
										break;
								}
								timer += Time.deltaTime;
								yield return null;
						}
						// A timeout leaves the loop, so the remaining URLs are never requested.
						if (error) {
								break;
						}
						int which = urls [i].LastIndexOf ('/');
						string fileName = urls [i].Substring (which + 1);
						// A request error marks failure but the loop continues; the files it saves
						// are then removed by the cleanup below.
						if (!string.IsNullOrEmpty (tmpWWW.error)) {
								error = true;
								print ("error downloading");
						} else {
								SaveFile (Application.persistentDataPath + "/newGrownUps/" + fileName, tmpWWW.bytes);				
						}
				}
		
				if (!error) {
						theDelegate ();
				} else {
						DeleteDownloadedFiles ("newGrownUps");
						EndLoadingGwownUps ();
						// Falls back to the saved copy in oldGrownUps.
						GetComponent<FileDownloader> ().GetComponent<LoadLocaly> ().BeginForGronwUps (xmlURLForGrownUps);
				}
		}
		
		private void SaveFile (string path, byte[] bytes)
		{
				File.WriteAllBytes (path, bytes);
		}
		
		/// <summary>
		/// An empty moreAppsButtonLink skips the button image. With needToSaveToFile true, each
		/// image is also handed to imagePlacer, so links needs at least as many entries as urls.
		/// </summary>
		private IEnumerator DownloadItems (string moreAppsButtonLink, List<string> urls, List<string> links, FileDownloader.AfterDownloadDelegate theDelegate, bool needToSaveToFile)
		{
				bool error = false;
				if (!moreAppsButtonLink.Equals (string.Empty)) {
						WWW tmpWWW = new WWW (moreAppsButtonLink);
						float timer = 0.0f;
						float timeOut = 10.0f;
						while (!tmpWWW.isDone) {
								if (timer > timeOut) {
										error = true;
										break;
								}
								timer += Time.deltaTime;
								yield return null;
						}
						// A timeout counts as a failed download, so the unfinished request is
						// not read.
						int which = moreAppsButtonLink.LastIndexOf ('/');
						string fileName = moreAppsButtonLink.Substring (which + 1);
						// After a failed button download, the loop below starts the first image
						// request, then breaks once it finishes, without saving it.
						if (error || !string.IsNullOrEmpty (tmpWWW.error)) {
								error = true;
								print ("ERROR DOWNLOADING MORE APPS LINK");
						} else {
								SaveFile (Application.persistentDataPath + "/new/" + fileName, tmpWWW.bytes);
								moreAppsImage.sprite = Sprite.Create (tmpWWW.texture, new Rect (0, 0, tmpWWW.texture.width, tmpWWW.texture.height), new Vector2 (0.5f, 0.5f));
								// Static flag set only when the button sprite was built.
								MoreAppsButton.needMoreAppsButton = true;
						}
				}
				for (int i = 0; i < urls.Count; i++) {
						WWW tmpWWW = new WWW (urls [i]);
						float timer = 0.0f;
						float timeOut = 10.0f;
						while (!tmpWWW.isDone) {
								if (timer > timeOut) {
										error = true;
										break;
								}
								timer += Time.deltaTime;
								yield return null;
						}
						if (error) {
								break;
						}
						int which = urls [i].LastIndexOf ('/');
						string fileName = urls [i].Substring (which + 1);
						if (!string.IsNullOrEmpty (tmpWWW.error)) {
								error = true;
								print ("error downloading");
						} else {
								SaveFile (Application.persistentDataPath + "/new/" + fileName, tmpWWW.bytes);				
								if (needToSaveToFile) {
										Texture2D tex = tmpWWW.texture;
										// All three imagePlacer lists grow together, so index i
										// refers to the same image in each.
										imagePlacer.imageList.Add (tex);
										imagePlacer.imageNames.Add (fileName);
										imagePlacer.imageUrls.Add (links [i]);
								}
						}
				}
		
				if (!error) {
						theDelegate ();
				} else {
						print ("ERROR!");
						// old is left as it was, so LoadLocaly can still show the previous
						// complete copy.
						DeleteDownloadedFiles ("new");
						EndLoadingMoreApps ();
						GetComponent<FileDownloader> ().GetComponent<LoadLocaly> ().Begin (xmlURL);
				}
		}
		
		private void AfterXMLDownloadForGrownUps ()
		{				
				ParseXMLForGrownUps ();
		}	
		
		
		private void AfterXMLDownload ()
		{		
				ParseXML ();
		}
		
		
		/// <summary>
		/// Copies the parsed fields into the manager before LoadGrownUps, then rotates the folders.
		/// </summary>
		private void ParseXMLForGrownUps ()
		{
				XMLParser parser = new XMLParser ();
				parser.ParseForGrownUps (Application.persistentDataPath + "/newGrownUps/" + XMLfileNameForGrownUps);
				grownUpsStuffManager.grownUpsTitle = parser.grownUpsTitle;
				grownUpsStuffManager.grownUpsContent = parser.grownUpsContent;
				grownUpsStuffManager.grownUpsIOS = parser.grownUpsIOS;
				grownUpsStuffManager.grownUpsGoogle = parser.grownUpsGoogle;	
				grownUpsStuffManager.grownUpsAmazon = parser.grownUpsAmazon;	
				grownUpsStuffManager.grownUpsWP8 = parser.grownUpsWP8;	
				grownUpsStuffManager.LoadGrownUps ();
				// File.Copy without overwrite throws when the target exists, so old must be
				// emptied before new is copied in.
				DeleteOldFiles ("oldGrownUps");
				CopyFiles ("newGrownUps", "oldGrownUps");	
				// Makes FileDownloader.Start choose the local path on later runs.
				NextLevelName.isDownloadedGrownUps = true;
				EndLoadingGwownUps ();
		}
		
		private void ParseXML ()
		{
				XMLParser parser = new XMLParser ();
				parser.ParseLinks (Application.persistentDataPath + "/new/" + XMLfileName);
				// Without a button link the download counts as failed, and the last complete copy is shown.
				if (!parser.moreAppsLink.Equals (string.Empty)) {
						
						List<string> imageList = parser.images;
						List<string> imageLinks = parser.imageLinks;
						howManyFunForAllApps = parser.howManyFunForAllApps;
						string link = parser.moreAppsLink;
						// Cleared before stage two adds the fresh images.
						imagePlacer.CleanDrawPlace ();
						
						StartCoroutine (DownloadItems (link, imageList, imageLinks, AfterImageDownload, true));
				} else {
						print ("NO MOREAPPS LINK");
						DeleteDownloadedFiles ("new");
						EndLoadingMoreApps ();
						GetComponent<FileDownloader> ().GetComponent<LoadLocaly> ().Begin (xmlURL);
				}
		}
		
		/// <summary>
		/// Reached only when the XML, the button image and every image downloaded without error.
		/// </summary>
		private void AfterImageDownload ()
		{
				DeleteOldFiles ("old");	
				CopyFiles ("new", "old");	
				NextLevelName.isDownloadedMoreApps = true;
				EndLoadingMoreApps ();
				imagePlacer.howManyFunForAllApps = howManyFunForAllApps;
				imagePlacer.Redraw ();
		}
		
		private void DeleteOldFiles (string folderName)
		{
				// Directory.GetFiles lists only the folder's top level, so subfolders are left
				// untouched.
				string[] files = Directory.GetFiles (Application.persistentDataPath + "/" + folderName + "/");
		
				foreach (string file in files) {
						File.Delete (file);
				}
		}
		
		private void CopyFiles (string newFolderName, string oldFolderName)
		{
				string[] files = Directory.GetFiles (Application.persistentDataPath + "/" + newFolderName + "/");
				
				foreach (string file in files) {
						File.Copy (file, Application.persistentDataPath + "/" + oldFolderName + "/" + Path.GetFileName (file));
				}	
		}
		
		private void DeleteDownloadedFiles (string folderName)
		{
				string[] files = Directory.GetFiles (Application.persistentDataPath + "/" + folderName + "/");
		
				foreach (string file in files) {
						File.Delete (file);
				}
		}
		
		private void StartLoadingMoreApps ()
		{
				isLoadingNowMoreApps = true;
		}
		
		private void StartLoadingGrownUps ()
		{
				isLoadingNowGrownUps = true;
		}
		
		private void EndLoadingGwownUps ()
		{
				isLoadingNowGrownUps = false;
		}
		
		private void EndLoadingMoreApps ()
		{
				isLoadingNowMoreApps = false;
		}
		
		
		
		/// <summary>
		/// Ensures ShowPreloader and HidePreloader run once per change instead of every frame.
		/// </summary>
		private bool isShowingLoaderNow = false;
		
		private void ShowLoading ()
		{
				if (!isShowingLoaderNow) {
						isShowingLoaderNow = true;
						MNP.ShowPreloader ("Loading", "Please wait, while page is being downloaded.");
				}
				
		}
		
		private void HideLoading ()
		{
				if (isShowingLoaderNow) {
						isShowingLoaderNow = false;
						MNP.HidePreloader ();
				}
		}
		
		private void Update ()
		{
				// && binds tighter than ||, so the preloader shows on the MoreApps screen while
				// more-apps loads, or on the GrownUps screen while grown-ups loads.
				if (SceneDivider.whichScreen.Equals ("MoreApps") && isLoadingNowMoreApps || SceneDivider.whichScreen.Equals ("GrownUps") && isLoadingNowGrownUps) {
						ShowLoading ();
				} else {
						HideLoading ();
				}
		}
}
