using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class SaveInfo
{
	public string path;
	public byte[] bytes;
	public string name;

	public SaveInfo(string _path, byte[] _bytes, string _name)
	{
		path = _path;
		bytes = _bytes;
		name = _name;
	}
}
