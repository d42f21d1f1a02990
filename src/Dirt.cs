using UnityEngine;

/// <summary>
/// A dirty spot on the face. While a wool is held (ready for cleaning), each wipe fades the spot's
/// sprite by the wool's step and uses up as much of the wool; at no alpha the spot is clean.
/// </summary>
public class Dirt : MonoBehaviour
{
	public bool dirty = true;
	public bool readyForCleaning;
	SpriteRenderer spriteRenderer;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void SetReadyForCleaning()
	{
		readyForCleaning = true;
	}

	public void SetUnReadyForCleaning()
	{
		readyForCleaning = false;
	}

	/// <summary>
	/// Fades the spot one step and returns the wool's durability less that step. A spent wool, a
	/// clean spot or a wool not held leaves both as they are.
	/// </summary>
	public float SetFadeWithValue(float durability, float step)
	{
		if (!dirty || !readyForCleaning || durability <= 0)
		{
			return durability;
		}
		Color color = spriteRenderer.color;
		color.a = Mathf.Max(0f, color.a - step);
		spriteRenderer.color = color;
		if (color.a <= 0f)
		{
			dirty = false;
		}
		return durability - step;
	}
}
