using UnityEngine;

/// <summary>
/// A soap that is carried and flies back to its place. startZPosition is its depth at start, which
/// a towel beside it compares with its own to sort the two.
/// </summary>
public class SoapCommon : Returnable2DObject
{
	public float startZPosition;

	public override void Start()
	{
		base.Start();
		startZPosition = transform.position.z;
	}
}
