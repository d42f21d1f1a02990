/*
 * Shared progress flags that other scripts set through the static instance. Update latches driveIn
 * once both dry flags are true. When nothing is being touched and the character is dry, combed,
 * perfumed, wearing top, bottom, and socks or boots, and not dyed, Update sets readyForExit and
 * tells ExitButton two seconds later.
 */
using UnityEngine;
using System.Collections;

public class DressStates : MonoBehaviour
{
	public static DressStates instance;
	public bool dryBody;
	public bool dryHairs;
	public bool driveIn;
	public bool hairCombed;
	public bool perfume;
	public bool dyed;
	public bool dressTop;
	public bool dressBottom;
	public bool dressSocks;
	public bool dressBoots;
	private bool readyForExit;
	private bool thankYouAfterAllClothes;

	private void Start()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (DressStates.instance == this)
		{
			DressStates.instance = null;
		}
	}

	private void Update()
	{
		if (!driveIn)
		{
			if (dryHairs && dryBody)
			{
				driveIn = true;
			}
		}

		// readyForExit makes the exit sequence start only once.
		if (!readyForExit)
		{
			if (!InAirChecker.instance.isTouchingSomethingNow)
			{
				if (dryBody && dryHairs)
				{
					if (hairCombed)
					{
						if (perfume)
						{
							if (dressTop && dressBottom)
							{
								if (dressSocks || dressBoots)
								{
									if (!dyed)
									{
										readyForExit = true;
										StartCoroutine(EndState(2));
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The first time a full outfit is found, the character thanks and the coroutine stops; after
	/// that, and for incomplete outfits, it plays amazed unless that animation is already running.
	/// </summary>
	public IEnumerator MakeAmazedOrThankYouAfter(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if (CharacterAnimationManager.instance != null)
		{
			if (dressTop && dressBottom)
			{
				if (dressSocks || dressBoots)
				{
					if (!thankYouAfterAllClothes)
					{
						thankYouAfterAllClothes = true;
						if (!CharacterAnimationManager.instance.IsThanking())
						{
							CharacterAnimationManager.instance.MakeThank(0.2f,true);
						}
						yield break;
					}
				}
			} 

			if (!CharacterAnimationManager.instance.IsAmazed())
			{
				CharacterAnimationManager.instance.MakeAmazed(0.2f,true);
			}
		}
	}

	private IEnumerator EndState(float time)
	{
		yield return new WaitForSeconds(time);

		if (ExitButton.instance != null)
		{
			ExitButton.instance.ReadyForExit();
		}
		else
		{
			Debug.LogWarning("No End Sound");
		}
		yield return null;
	}
}
