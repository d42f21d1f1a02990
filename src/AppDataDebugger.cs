using UnityEngine;

public class AppDataDebugger : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
		// Logs every frame.
		Debug.Log( NextLevelName.nextLevelName + " " + NextLevelName.character );
	}
}
