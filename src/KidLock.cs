using UnityEngine;

/// <summary>
/// The lock object a ButtonLockEnabler shows. The parental gate itself is KidLockPanel: shown, this
/// asks its question there and hands the answer to the button waiting for it (activeLockEnabler),
/// AccessGranted for the right answer, AccessDenied for a wrong one or backing out.
/// </summary>
public class KidLock : MonoBehaviour
{
	public ButtonLockEnabler activeLockEnabler;

	void OnEnable()
	{
		// ButtonLockEnabler sets activeLockEnabler just after showing this object, so the button is
		// looked up when the answer comes.
		KidLockPanel._Instance.SetAccessGrantedDelegate(() => activeLockEnabler.AccessGranted());
		KidLockPanel._Instance.SetAccessDeniedDelegate(() => activeLockEnabler.AccessDenied());
		KidLockPanel._Instance.InitLock();
	}
}
