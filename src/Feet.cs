using UnityEngine;

/// <summary>
/// A dirty foot. Each rub of the sponge fades its dirt by one level; when no level is left the foot
/// is clean.
/// </summary>
public class Feet : MonoBehaviour
{
	public SpriteRenderer dirt;
	public int dirtLevels = 5;
	public bool clean;

	private int levelsLeft;

	void Start()
	{
		levelsLeft = dirtLevels;
	}

	public void FadeOneLevel()
	{
		if (clean)
		{
			return;
		}

		levelsLeft--;
		if (dirt != null)
		{
			Color color = dirt.color;
			color.a = Mathf.Clamp01((float)levelsLeft / dirtLevels);
			dirt.color = color;
		}

		if (levelsLeft <= 0)
		{
			clean = true;
		}
	}
}
