/*
 * Decides at scene start whether the more-apps and grown-ups pages are loaded from a fresh
 * download or from the copy saved on the device. Start creates the folders both loaders use and
 * probes each feed with a WWW request. It then passes the feed URL to either LoadFromInternet or
 * LoadLocaly on the same GameObject. The more-apps feed is probed and started first, then the
 * grown-ups feed; because each online load runs in its own coroutine, both can be in progress
 * together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Net;

public class FileDownloader : MonoBehaviour
{
		/// <summary>
		/// Callback that LoadFromInternet runs when a batch of downloads finishes without error.
		/// </summary>
		public delegate void AfterDownloadDelegate ();
		
		private LoadFromInternet loadFromInternet;
		private LoadLocaly loadLocaly;
		private string xmlURLMoreAppsIOS = "http://www.studio.example/moreapps/house_ios.xml";
		private string xmlURLMoreAppsGoogle = "http://www.studio.example/moreapps/house_google.xml";
		private string xmlURLMoreAppsAmazon = "http://www.studio.example/moreapps/house_amazon.xml";
		private string xmlURLMoreAppsWP8 = "http://www.studio.example/moreapps/house_wp8.xml";
		private string xmlURLForGrownUps = "http://studio.example/moreapps/house_forparents.xml";
		
		IEnumerator Start ()
		{
				string xmlURL = xmlURLMoreAppsIOS;
				xmlURL = xmlURLMoreAppsGoogle;
				xmlURL = xmlURLMoreAppsAmazon;
				xmlURL = xmlURLMoreAppsWP8;
				if (xmlURL.Equals (string.Empty)) {
						
				}
				loadLocaly = GetComponent<LoadLocaly> ();
				loadFromInternet = GetComponent<LoadFromInternet> ();
		
		
				// old holds the last complete copy, which LoadLocaly reads, and new receives the
				// download in progress; both must exist before either loader lists or writes them.
				if (!Directory.Exists (Application.persistentDataPath + "/old/"))
						Directory.CreateDirectory (Application.persistentDataPath + "/old/");
				if (!Directory.Exists (Application.persistentDataPath + "/new/"))
						Directory.CreateDirectory (Application.persistentDataPath + "/new/");
		
				string xmlData;		
				WWW probe;
				// A stored "amazon" value of 1 selects xmlURLMoreAppsAmazon and any other value
				// selects xmlURLMoreAppsGoogle; the same test is repeated below so the loaded feed
				// is the one that was probed.
				if (PlayerPrefs.GetInt ("amazon", 0) == 1) {
						probe = new WWW (xmlURLMoreAppsAmazon);
				} else {
						probe = new WWW (xmlURLMoreAppsGoogle);
				}
				yield return probe;
				// A request error and an empty body both become an empty string, so the test below
				// treats them the same way.
				xmlData = string.IsNullOrEmpty (probe.error) ? probe.text : string.Empty;
		
				// The feed is downloaded only when the probe returned data and the static flag
				// shows it has not been fetched yet; once a download succeeds, later runs read the
				// saved copy.
				if (!xmlData.Equals (string.Empty) && !NextLevelName.isDownloadedMoreApps) {
						if (PlayerPrefs.GetInt ("amazon", 0) == 1) {
								loadFromInternet.Begin (xmlURLMoreAppsAmazon);
						} else {
								loadFromInternet.Begin (xmlURLMoreAppsGoogle);
						}
						
				} else {
						if (PlayerPrefs.GetInt ("amazon", 0) == 1) {
								loadLocaly.Begin (xmlURLMoreAppsAmazon);
						} else {
								loadLocaly.Begin (xmlURLMoreAppsGoogle);
						}
				}
		
		
				if (!Directory.Exists (Application.persistentDataPath + "/oldGrownUps/"))
						Directory.CreateDirectory (Application.persistentDataPath + "/oldGrownUps/");
				if (!Directory.Exists (Application.persistentDataPath + "/newGrownUps/"))
						Directory.CreateDirectory (Application.persistentDataPath + "/newGrownUps/");
		
				probe = new WWW (xmlURLForGrownUps);
				yield return probe;
				xmlData = string.IsNullOrEmpty (probe.error) ? probe.text : string.Empty;
		
				if (!xmlData.Equals (string.Empty) && !NextLevelName.isDownloadedGrownUps) {
						loadFromInternet.BeginForGronwUps (xmlURLForGrownUps);
				} else {
						loadLocaly.BeginForGronwUps (xmlURLForGrownUps);
				}
				
		}
		
		public string GetHtmlFromUri (string resource)
		{
				string html = string.Empty;
				// Runs synchronously, blocking its caller until the request answers or fails; Start
				// probes with WWW instead, so the frame goes on while the server answers.
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create (resource);
				try {
						using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse()) {
								// Only statuses 200 through 298 are read; any other status leaves
								// html empty.
								bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
								if (isSuccess) {
										using (StreamReader reader = new StreamReader (resp.GetResponseStream())) {
												//We are limiting the array to 80 so we don't have
												//to parse the entire document
												char[] cs = new char[80];
												// Read can fill fewer than 80 characters; the
												// unfilled slots stay '\0' and are still appended,
												// so a successful read returns 80 characters.
												reader.Read (cs, 0, cs.Length);
												foreach (char ch in cs) {
														html += ch;
												}
										}
								}
						}
				} catch {
						// An exception from GetResponse or from reading ends here and returns the
						// same empty string as a non-success status.
						return string.Empty;
				}
				return html;
		}
		
}
