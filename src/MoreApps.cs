/*
 * Shows a promotional button whose image and store link come from a JSON descriptor fetched at
 * startup, and caches the downloaded image on disk in a folder named by the descriptor's cache
 * version. Start reads the last saved version, loads the descriptor, and then either downloads the
 * image again when the version changed or loads the cached file, falling back to a Resources
 * texture. Image bytes are written only once the write permission is recorded. Until then they are
 * queued in m_SaveInfo and written by the handler that SubscribePermision registers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;


/// <summary>
/// Serializable so JsonUtility can fill it from the descriptor; field names must match the JSON
/// keys exactly, spelling included.
/// </summary>
[System.Serializable]
public class MoreAppsInfo
{
	/// <summary>
	/// Compared with the saved version to decide whether images are downloaded again, and used as
	/// the name of the folder they are saved in.
	/// </summary>
	public int CacheVersion;
	public string BougthUserMedium;
	public string ImageUrl;
	public string ClickUrl;
	public string MainBannerImageUrl;
	public string MainBannerClickUrl;
	public string MainBannerClickUrl_Bought;
	public ClickBanner[] PaidApps;
	public ClickBanner[] FreeApps;
	public MoreAppsInfo(int version)
	{
		CacheVersion = version;
		ClickUrl = "market://details?id=air.com.telveto.pepibath2";
		ImageUrl = "http://www.appstudio.example/moreapps/banners/Bath2_banner_icon.png";
	}
}

public class MoreApps : MonoBehaviour {

	public TextAsset m_JsonData;
	public Button m_Button;
	public SpriteRenderer m_Sprite;
	public MoreAppsInfo m_ButtonInfo;
	/// <summary>
	/// Holds -1 when no version was ever saved, so a first run differs from any descriptor version
	/// except -1.
	/// </summary>
	protected int m_LastVersion;
	/// <summary>
	/// Count of image requests still in flight; it drops after each request finishes, whether or
	/// not it failed.
	/// </summary>
	protected int m_Downloading;

	List<SaveInfo> m_SaveInfo = new List<SaveInfo>();

	protected virtual string m_DataUrl{get{ return "https://www.appstudio.example/moreapps/ellemex_shop_google.json"; }}

	void OnEnable()
	{

	}
	protected virtual IEnumerator Start () 
	{
		// Downloaded images wait in m_SaveInfo until the storage permission is granted.
		SubscribePermision();
		// Must run before the comparison below; otherwise m_LastVersion stays 0 and a descriptor
		// with version 0 would be taken as already cached.
		LoadCacheVersion();
		yield return StartCoroutine(DownloadMoreAppsInfo(m_DataUrl));
		if(m_LastVersion != m_ButtonInfo.CacheVersion)
		{
			yield return StartCoroutine(DownloadAndSaveImage(m_ButtonInfo.ImageUrl, m_ButtonInfo.CacheVersion, m_Sprite,"moreApps.png"));
			// Saved only after the download coroutine finishes, so a run interrupted mid-download
			// fetches again next time.
			SaveChacheVersion(m_ButtonInfo.CacheVersion);
		}
		else
		{
			LoadLocalImage("moreApps.png", m_Sprite);
		}
		m_Button.gameObject.SetActive(true);
	}
	public virtual void OpenStore()
	{
		KidLockPanel._Instance.SetAccessGrantedDelegate(()=>
		{
			Application.OpenURL(m_ButtonInfo.ClickUrl);
		});
		KidLockPanel._Instance.InitLock();
	}
	/// <summary>
	/// Always leaves m_ButtonInfo set, because any request error falls back to parsing the bundled
	/// m_JsonData, so callers may read it right after yielding on this coroutine.
	/// </summary>
	protected virtual IEnumerator DownloadMoreAppsInfo(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			m_ButtonInfo = JsonUtility.FromJson<MoreAppsInfo>(m_JsonData.text);
		}
		else
		{
			m_ButtonInfo = JsonUtility.FromJson<MoreAppsInfo>(www.text);
		}
		www.Dispose();
	}
	/// <summary>
	/// On error it only re-enables the Image and keeps its current sprite. On success the raw bytes
	/// are saved or queued under persistentDataPath/CacheVersion/subfolder + saveName; for example,
	/// version 5 with an empty subfolder gives .../5/moreApps.png. The image is then decoded into a
	/// new texture without mipmaps and shown as a centre-pivoted sprite at native size.
	/// </summary>
	protected virtual IEnumerator DownloadAndSaveImage(string url, int version, Image sprite, string saveName, string subfolder = "")
	{
		WWW www = new WWW(url);
		m_Downloading++;
		yield return www;
		m_Downloading--;
		if(!string.IsNullOrEmpty(www.error))
		{
			sprite.enabled = true;
		}
		else
		{
			if(RuntimePermisions.HasPermision())
			{
				SaveFile(Application.persistentDataPath+"/"+m_ButtonInfo.CacheVersion+"/"+subfolder, www.bytes, saveName);
            }
            else
            {
				m_SaveInfo.Add(new SaveInfo(Application.persistentDataPath+"/"+m_ButtonInfo.CacheVersion+"/"+subfolder, www.bytes, saveName));
            }
            
			Texture2D downloaded = www.texture;
			Texture2D t = new Texture2D(downloaded.width, downloaded.height, downloaded.format, false);
			www.LoadImageIntoTexture(t);
			Destroy(downloaded);
			t.EncodeToPNG();
			t.filterMode = FilterMode.Bilinear;
			t.Apply();
			sprite.sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			sprite.SetNativeSize();
			sprite.enabled = true;
		}
		www.Dispose();
	}
	/// <summary>
	/// Same flow as the Image overload, for a SpriteRenderer, which has no native-size step.
	/// </summary>
	protected virtual IEnumerator DownloadAndSaveImage(string url, int version, SpriteRenderer sprite, string saveName, string subfolder = "")
	{
		WWW www = new WWW(url);
		m_Downloading++;
		yield return www;
		m_Downloading--;
		if(!string.IsNullOrEmpty(www.error))
		{
			sprite.enabled = true;
		}
		else
		{
			if(RuntimePermisions.HasPermision())
			{
				SaveFile(Application.persistentDataPath+"/"+m_ButtonInfo.CacheVersion+"/"+subfolder, www.bytes, saveName);
            }
            else
            {
				m_SaveInfo.Add(new SaveInfo(Application.persistentDataPath+"/"+m_ButtonInfo.CacheVersion+"/"+subfolder, www.bytes, saveName));
            }
            
			Texture2D downloaded = www.texture;
			Texture2D t = new Texture2D(downloaded.width, downloaded.height, downloaded.format, false);
			www.LoadImageIntoTexture(t);
			Destroy(downloaded);
			t.EncodeToPNG();
			t.filterMode = FilterMode.Bilinear;
			t.Apply();
			sprite.sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			sprite.enabled = true;
		}
		www.Dispose();
	}
	/// <summary>
	/// Reads persistentDataPath/m_LastVersion/subfolder + fileName if it exists. Otherwise it loads
	/// the Resources texture named by fileName minus its last four characters, so moreApps.png
	/// becomes moreApps; names must therefore end in a four-character extension.
	/// </summary>
	protected virtual void LoadLocalImage(string fileName, Image sprite, string subfolder = "")
	{
		Texture2D t = new Texture2D(2,2,TextureFormat.RGBA32,false);

		if(File.Exists(Application.persistentDataPath+"/"+m_LastVersion+"/"+subfolder+fileName))
		{
			t.LoadImage(LoadFile(Application.persistentDataPath+"/"+m_LastVersion+"/"+subfolder+fileName));
			sprite.sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			sprite.enabled = true;
			sprite.SetNativeSize();
		}
		else
		{
			t = Resources.Load(fileName.Remove(fileName.Length-4),typeof(Texture2D)) as Texture2D;
			sprite.sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			sprite.enabled = true;
			sprite.SetNativeSize();
		}
	}
	protected virtual void LoadLocalImage(string fileName, SpriteRenderer sprite, string subfolder = "")
	{
		Texture2D t = new Texture2D(2,2,TextureFormat.RGBA32,false);
		if(File.Exists(Application.persistentDataPath+"/"+m_LastVersion+"/"+subfolder+fileName))
		{
			t.LoadImage(LoadFile(Application.persistentDataPath+"/"+m_LastVersion+"/"+subfolder+fileName));
			sprite.sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			sprite.enabled = true;
		}
		else
		{
			t = Resources.Load(fileName.Remove(fileName.Length-4),typeof(Texture2D)) as Texture2D;
			sprite.sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			sprite.enabled = true;
		}
	}
	/// <summary>
	/// name is appended directly, so path must end with a separator; callers build it ending in '/'
	/// when subfolder is empty.
	/// </summary>
	protected virtual void SaveFile(string path, byte[] bytes, string name)
	{
		if(!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		File.WriteAllBytes(path + name, bytes);
	}
	byte[] LoadFile(string path)
	{
		return File.ReadAllBytes(path);
	}
	/// <summary>
	/// Lets callers know whether an image can be shown without downloading, from either the cache
	/// folder or Resources.
	/// </summary>
	protected bool FileExists(string fileName, string subfolder = "")
	{
		if(File.Exists(Application.persistentDataPath+"/"+m_LastVersion+"/"+subfolder+fileName))
		{
			return true;
		}
		else if(Resources.Load(fileName.Remove(fileName.Length-4)) != null)
		{
			return true;
		}
		return false;
	}
	protected void LoadCacheVersion()
	{
		if(PlayerPrefs.HasKey("Version"))
		{
			m_LastVersion = PlayerPrefs.GetInt("Version");
		}
		else
		{
			m_LastVersion = -1;
		}
	}
	/// <summary>
	/// Updates the field as well as PlayerPrefs, so later LoadLocalImage calls read the new folder.
	/// </summary>
	protected void SaveChacheVersion(int v)
	{
		m_LastVersion = v;
		PlayerPrefs.SetInt("Version", m_LastVersion);
	}

	/// <summary>
	/// Each call adds another handler to the shared static callback. The handler runs on every
	/// permission answer and writes every queued file only when access was granted.
	/// </summary>
	protected void SubscribePermision()
	{
		RuntimePermisions.PermissionRequestCallback += acces =>
		{
			if(acces)
			{
				for (int i = 0; i < m_SaveInfo.Count; i++) 
				{
					SaveFile(m_SaveInfo[i].path, m_SaveInfo[i].bytes, m_SaveInfo[i].name);
                }
            }
        };
    }
}
