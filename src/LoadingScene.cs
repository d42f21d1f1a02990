using System.Collections;
using UnityEngine;

/// <summary>
/// The "Loading" scene's script. Button, CharSelectButton and SceneChangeButton store the level to
/// open in NextLevelName.nextLevelName and load "Loading"; this loads that level.
/// </summary>
public class LoadingScene : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return Application.LoadLevelAsync(NextLevelName.nextLevelName);
	}
}
