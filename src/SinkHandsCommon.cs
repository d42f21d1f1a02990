using UnityEngine;

/// <summary>
/// One hand's dirt, which the soap washes off: the visible dirt sprite fades quickly, the invisible
/// dirt (germs, shown only by the soap's particles) more slowly. Each call is one wipe.
/// </summary>
public class SinkHandsCommon : MonoBehaviour
{
	public SpriteRenderer dirt;
	public float fadeOutStep = 0.34f;
	public float invisibleDirt = 1f;
	public float invisibleFadeOutStep = 0.2f;
	public float fadedOutEnoughLevel = 0.05f;

	public void FadeOutDirt()
	{
		Color color = dirt.color;
		color.a = Mathf.Max(0f, color.a - fadeOutStep);
		dirt.color = color;
	}

	public void FadeOutInvisibleDirt()
	{
		invisibleDirt = Mathf.Max(0f, invisibleDirt - invisibleFadeOutStep);
	}

	public bool IsFadedOutEnough()
	{
		return dirt.color.a <= fadedOutEnoughLevel;
	}

	public bool IsFadedOutInvisibleEnough()
	{
		return invisibleDirt <= fadedOutEnoughLevel;
	}
}
