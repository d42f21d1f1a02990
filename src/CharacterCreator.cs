/*
 * Picks which one of the characters array is shown in the scene and points the shared body-part
 * fields at that character's parts, so other scripts can reach them through the static instance.
 * It all runs in Awake, before any Start reads those fields.
 */
using UnityEngine;

/// <summary>
/// Shows the character chosen in the menu (NextLevelName.character: 1 boy, 2 girl, 3 cat, 4 dog)
/// and hides the others. Its body places come from the chosen character's CharacterPlaces. The
/// clothe textures and sprites are indexed by whichToCreate - 1.
/// </summary>
public class CharacterCreator : MonoBehaviour
{
	public static CharacterCreator instance;

	public int whichToCreate = 1;
	public GameObject[] characters;
	public bool isSitting;

	public GameObject character;
	public GameObject characterCenter;
	public GameObject top;
	public GameObject bottom;
	public GameObject socks;
	public GameObject boots;
	public CharacterHairMorpher characterHairMorpher;

	public Texture[] topDirtyClotheT;
	public Texture[] bottomDirtyClotheT;
	public Texture[] socksDirtyClotheT;
	public Texture[] bootsDirtyClotheT;
	public Texture[] topDirtyClotheT2;
	public Sprite[] topDirtyClotheInAir;
	public Sprite[] bottomDirtyClotheInAir;
	public Sprite[] socksDirtyClotheInAir;
	public Sprite[] bootsDirtyClotheInAir;
	public Sprite[] topDirtyClotheInAir2;
	public Sprite[] topDirtyClotheInside;
	public Sprite[] bottomDirtyClotheInside;
	public Sprite[] socksDirtyClotheInside;
	public Sprite[] bootsDirtyClotheInside;
	public Sprite[] topDirtyClotheInside2;
	public Sprite[] topCleanClotheInAir;
	public Sprite[] bottomCleanClotheInAir;
	public Sprite[] socksCleanClotheInAir;
	public Sprite[] bootsCleanClotheInAir;
	public Sprite[] topCleanClotheInAir2;

	void Awake()
	{
		instance = this;
		// Zero or less keeps the inspector's whichToCreate, 1 by default.
		if(NextLevelName.character > 0)
		{
			whichToCreate = NextLevelName.character;
		}
		if(characters == null)
		{
			return;
		}
		// Exactly one slot is switched on: for character 3, index 2 is active and every other
		// non-null slot is hidden.
		for(int i = 0; i < characters.Length; i++)
		{
			if(characters[i] != null)
			{
				characters[i].SetActive(i == whichToCreate - 1);
			}
		}
		if(whichToCreate - 1 < characters.Length && characters[whichToCreate - 1] != null)
		{
			character = characters[whichToCreate - 1];
			// The true argument also finds a CharacterPlaces on an inactive child; without one,
			// the part fields keep whatever the inspector gave them.
			CharacterPlaces places = character.GetComponentInChildren<CharacterPlaces>(true);
			if(places != null)
			{
				characterCenter = places.characterCenter;
				top = places.topNBottom;
				bottom = places.bottom;
				socks = places.socks;
				boots = places.boots;
				characterHairMorpher = places.characterHairMorpher;
			}
		}
	}

	void OnDestroy()
	{
		// Clearing only when this is still the registered instance keeps a newer one's reference
		// intact.
		if(instance == this)
		{
			instance = null;
		}
	}
}
