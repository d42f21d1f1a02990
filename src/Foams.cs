using UnityEngine;

/// <summary>
/// One foam blob on the body, made by a FoamsOnBodyGenerator. It grows in to startScale; while the
/// shampoo keeps pouring over it (TurnOnGravity(false)) it stays stuck and grows one level at a
/// time up to uberScale. Once the shower's water hits it (TurnOnGravity(true)) it leaves its
/// generator's list, falls with gravity, fades and is destroyed.
/// </summary>
public class Foams : MonoBehaviour
{
	public FoamsOnBodyGenerator generator;
	public SpriteRenderer spriteRenderer;
	public Vector3 startScale = Vector3.one;
	public Vector3 uberScale = new Vector3(1.5f, 1.5f, 1f);
	public Vector3 oneScaleUpLevel = new Vector3(0.1f, 0.1f, 0f);
	public float startScaleSpeed = 4f;
	public float scaleSpeed = 1f;
	public float timeToDestruction = 1f;

	private Vector3 fallVelocity;
	private Vector3 targetScale;
	private bool grownIn;
	private bool falling;
	private float timerToDestruction;

	void Awake()
	{
		transform.localScale = new Vector3(0.01f, 0.01f, 1f);
	}

	void Start()
	{
		targetScale = startScale;
	}

	void Update()
	{
		transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale, (grownIn ? scaleSpeed : startScaleSpeed) * Time.deltaTime);
		// MoveTowards lands exactly on its target, so the grow-in ends on an exact match.
		if (!grownIn && transform.localScale == startScale)
		{
			grownIn = true;
		}

		if (falling)
		{
			fallVelocity += (Vector3)Physics2D.gravity * Time.deltaTime;
			transform.position += fallVelocity * Time.deltaTime;
			timerToDestruction += Time.deltaTime;
			if (spriteRenderer != null)
			{
				Color color = spriteRenderer.color;
				color.a = 1f - Mathf.Clamp01(timerToDestruction / timeToDestruction);
				spriteRenderer.color = color;
			}
			if (timerToDestruction >= timeToDestruction)
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// True once the foam has grown in to its full size.
	/// </summary>
	public bool IsAtMaximumScale()
	{
		return grownIn;
	}

	public void TurnOnGravity(bool on)
	{
		if (falling)
		{
			return;
		}

		if (on)
		{
			falling = true;
			if (generator != null)
			{
				generator.DeleteFoam(gameObject);
			}
		}
		else if (grownIn)
		{
			targetScale = transform.localScale + oneScaleUpLevel;
			if (targetScale.x > uberScale.x)
			{
				targetScale = uberScale;
			}
		}
	}
}
