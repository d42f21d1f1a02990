using UnityEngine;

/// <summary>
/// A draggable object with a Rigidbody2D: held, it is kinematic and follows the finger; released,
/// it falls and comes to rest on the first collider of a collidableLayerNumbers layer below it
/// (PlaceOnGround), where it stays until picked up again.
/// </summary>
public class Gravity2DObject : MovableObject2D
{
	public AudioClip pickUpItemSound;
	public bool needToPlayPickUpItemSound = true;

	public GameObject objectWithRigidbody;
	public GameObject objectWithSprite;

	public int inAirLayerNumber;
	public int onGroundLayerNumber;
	public int[] collidableLayerNumbers = new int[0];

	public float inAirZOrder;
	public float onGroundZOrder;

	public bool isScalingOnPressNRelease;
	public Vector3 inAirScale = Vector3.one;
	public float scaleSpeed = 0.4f;
	protected bool needToScaleUp;
	protected bool needToScaleDown;

	public override void Start()
	{
		if (objectWithRigidbody == null)
		{
			objectWithRigidbody = gameObject;
		}
		if (objectWithSprite == null)
		{
			objectWithSprite = gameObject;
		}
		spriteRenderer = objectWithSprite.GetComponent<SpriteRenderer>();
		onGroundZOrder = transform.position.z;
		base.Start();
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		if (objectWithRigidbody.GetComponent<Rigidbody2D>())
		{
			objectWithRigidbody.GetComponent<Rigidbody2D>().isKinematic = true;
		}
		if (AudioPlayer.instance != null && pickUpItemSound != null && needToPlayPickUpItemSound)
		{
			AudioPlayer.instance.PlayOneShot(pickUpItemSound, 0f, 1f);
		}
		base.MouseDown(inputPosition);
	}

	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
		ApplyDefaultSortingOrder();
		if (objectWithRigidbody.GetComponent<Rigidbody2D>())
		{
			objectWithRigidbody.GetComponent<Rigidbody2D>().isKinematic = false;
		}
		PlaceOnGround(objectWithRigidbody, collidableLayerNumbers);
	}

	public virtual void OnCollisionEnter2D(Collision2D coll)
	{
		if (!isDraggingNow)
		{
			PlaceOnGround(objectWithRigidbody, collidableLayerNumbers);
		}
	}

	/// <summary>
	/// Looks straight down from the object's collider for a collider on one of the given layers.
	/// When one touches the collider's bottom, the object is set on top of it and stops there;
	/// otherwise it is left to fall.
	/// </summary>
	public void PlaceOnGround(GameObject placingObject, int[] layerNumbers)
	{
		Collider2D ownCollider = placingObject.GetComponent<Collider2D>();
		Rigidbody2D rigidbody2D = placingObject.GetComponent<Rigidbody2D>();
		if (ownCollider == null || rigidbody2D == null)
		{
			return;
		}
		Bounds bounds = ownCollider.bounds;
		RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(bounds.center.x, bounds.center.y), -Vector2.up, bounds.extents.y + 0.05f);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider == null || hit.collider.attachedRigidbody == rigidbody2D || System.Array.IndexOf(layerNumbers, hit.collider.gameObject.layer) < 0)
			{
				continue;
			}
			rigidbody2D.velocity = Vector2.zero;
			rigidbody2D.isKinematic = true;
			placingObject.transform.position += new Vector3(0, hit.collider.bounds.max.y - bounds.min.y, 0);
			break;
		}
	}

	public void Scale()
	{
		if (isScalingOnPressNRelease)
		{
			// Scaling up wins if both are set; scaling down waits until it is done.
			if (needToScaleUp)
			{
				transform.localScale = Vector3.MoveTowards(transform.localScale, inAirScale, scaleSpeed * Time.deltaTime);
				if (transform.localScale == inAirScale)
				{
					needToScaleUp = false;
				}
			}
			else if (needToScaleDown)
			{
				transform.localScale = Vector3.MoveTowards(transform.localScale, onGroundScale, scaleSpeed * Time.deltaTime);
				if (transform.localScale == onGroundScale)
				{
					needToScaleDown = false;
				}
			}
		}
	}

	public void SetScaleUp()
	{
		if (isScalingOnPressNRelease)
		{
			needToScaleUp = true;
			needToScaleDown = false;
		}
	}

	public void SetScaleDown()
	{
		if (isScalingOnPressNRelease)
		{
			needToScaleDown = true;
		}
	}
}
