/*
 * A toy that floats in water under physics and can be picked up, dragged and dropped. Each frame
 * it pushes its Rigidbody down when above the water's height and up when below. Pressing it, which
 * works only while it is not in water, makes it kinematic, restores its start rotation, hides its
 * shadow and grows it toward the in-air scale. Releasing hands it back to physics, shrinks it, and
 * either draws a landing height or switches its layer; a raycast then settles it if a layer-10
 * collider is beneath. Once it sinks to the landing height it is marked in water and ignores
 * further presses.
 */
using UnityEngine;

public class Bath3DToy : MonoBehaviour, TouchableInterface
{

	public GameObject waterObj;
	/// <summary>
	/// Read once in Start, so moving the water object later does not move the buoyancy threshold.
	/// </summary>
	float waterYLevel;
	public GameObject shadowObj;
	public float force;
	public float forceMultiplUp;
	public float forceMultiplDown;
	public Vector3 buoyancyCentreOffset;
	Quaternion startRotation;
	public bool isOnMiddleOfTable;
	public float criticalXRot1;
	public float criticalXRot2;
	public Vector3 inAirScale;
	Vector3 onGroundScale;
	bool needToScaleUp;
	bool needToScaleDown;
	public float scaleSpeed=0.4f;
	public bool inWater;
	bool inAir;

	float x;
	float y;
	float z;
	Vector3 tmpPosition;
	public float yOffset;
	public float minLandingY;
	public float maxLandingY;
	// No landing height until the first release, so a toy resting low is not taken for in water.
	float landingY = -Mathf.Infinity;

	public float colliderYOffset=-1;
	Vector3 rayPosition;

	public void MouseOver(Vector3 InputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition)
	{
	}

	// Use this for initialization
	void Start()
	{
		waterYLevel =waterObj.transform.position.y;
		startRotation=this.gameObject.transform.rotation;
		onGroundScale=gameObject.transform.localScale;
		if (isOnMiddleOfTable==true)
		{
			transform.GetComponent<Rigidbody>().isKinematic=true;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Forces act at this point, not the centre; the offset turns with the toy, so an
		// off-centre point also produces torque.
		Vector3 actingPoint = transform.position+transform.TransformDirection(buoyancyCentreOffset);  
	
		// At exactly the water height neither force is applied.
		if (transform.position.y>waterYLevel)
		{
			GetComponent<Rigidbody>().AddForceAtPosition(-transform.up * (force*forceMultiplDown), actingPoint);
		}
		if (transform.position.y<waterYLevel)
		{
			GetComponent<Rigidbody>().AddForceAtPosition(transform.up * (force*forceMultiplUp), actingPoint);
		}

		Scale();

		if (!inAir)
		{
			// landingY stays negative infinity until a release at or above minLandingY draws one,
			// so before that this check never passes.
			if (gameObject.transform.position.y<=landingY)
			{
				inWater=true;
				gameObject.layer=15;
			}
		}
	}

	/// <summary>
	/// Growing takes priority: if both flags are set, the toy first reaches inAirScale and only
	/// then shrinks. MoveTowards never overshoots, so the equality checks do end each phase.
	/// </summary>
	void Scale()
	{
		if (needToScaleUp)
		{
			this.gameObject.transform.localScale=Vector3.MoveTowards(this.gameObject.transform.localScale, inAirScale, scaleSpeed*Time.deltaTime);
			if (this.gameObject.transform.localScale==inAirScale)
			{
				needToScaleUp=false;
			}
		}
		else 
			if (needToScaleDown)
			{
				this.gameObject.transform.localScale=Vector3.MoveTowards(this.gameObject.transform.localScale, onGroundScale, scaleSpeed*Time.deltaTime);
				if (this.gameObject.transform.localScale==onGroundScale)
				{
					needToScaleDown=false;
				}
			}

	}

	public void MouseDown(Vector3 inputPosition)
	{
		if (!inWater)
		{
			this.gameObject.transform.rotation=startRotation;

			transform.GetComponent<Rigidbody>().isKinematic=true;
			gameObject.layer=9;
			inAir=true;

			if (shadowObj)
			{
				shadowObj.SetActive(false);
			}

			needToScaleUp=true;
		}
	}

	public void MouseDrag(Vector3 inputPosition)
	{
		if (!inWater && inAir)
		{
			x=inputPosition.x;
			y=inputPosition.y;
			z=this.gameObject.transform.position.z;

			// The toy's own z is passed as the depth; only x and y of the result are kept, then
			// yOffset lifts the toy above the pointer.
			tmpPosition  = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));

			Debug.Log(tmpPosition.x+" "+tmpPosition.y+" "+tmpPosition.z);

			tmpPosition.z =this.gameObject.transform.position.z;
			tmpPosition.y+=yOffset;
			this.gameObject.transform.position = tmpPosition;
		}
	}

	public void MouseUp(Vector3 inputPosition)
	{
		if (!inWater && inAir)
		{
			needToScaleDown=true;
			transform.GetComponent<Rigidbody>().isKinematic=false;
			inAir=false;

			// For example, with minLandingY 1 and maxLandingY 3, a release at y 2 draws a height
			// between 1 and 3, while a release at y 0.5 gets layer 8 and leaves landingY unset.
			if (gameObject.transform.position.y>=minLandingY)
			{
				landingY=Random.Range(minLandingY, maxLandingY);
			}
			else
			{
				gameObject.layer=8;
			}

			PlaceOnGround();
		}

	}

	void PlaceOnGround()
	{

		rayPosition = transform.position;
		// The ray starts shifted by colliderYOffset, one unit lower with the default.
		rayPosition.y+=colliderYOffset;
	
		RaycastHit2D[] rays = Physics2D.RaycastAll (rayPosition, Camera.main.transform.forward);

		foreach (RaycastHit2D ray in rays)
		{
			if (ray) {
				if (ray.collider != null) {
					if (ray.collider.gameObject.layer == 10) {
						SortDragableObjects.instance.Reorder (this.gameObject);
						gameObject.layer=8;
						transform.GetComponent<Rigidbody>().isKinematic=true;

						if (shadowObj)
						{
							shadowObj.SetActive(true);
						}
					}
				}
			}
		}
	}
}
