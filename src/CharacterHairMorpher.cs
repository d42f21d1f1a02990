/*
 * Drives a character's hair through brushing, washing and drying by writing blend shape weights,
 * material alpha and z rotation on each hair part's SkinnedMeshRenderer. Assigning currHairState
 * stops coroutines and snaps the meshes to a starting look chosen from the old and new state.
 * MouseOver (in Brushing), ShowerHit (in Washing) and LateUpdate (in DryingActive) then advance
 * per-part 0-to-1 weights and redraw the meshes. Brushing every part to full tidiness switches to
 * Tidy, and showering to an average wetness of 0.9 switches to Wet. Start must run first, because
 * it builds every per-part array from hairParts.
 */
using UnityEngine;
using System.Collections;

public class CharacterHairMorpher : MonoBehaviour, TouchableInterface
{
	/// <summary>
	/// Each entry needs a SkinnedMeshRenderer, and its index is shared with every per-part array
	/// and with hairPartBrushSpeedMultipliers.
	/// </summary>
	public GameObject[] hairParts;
	/// <summary>
	/// MouseOver indexes this per hair part, so it needs at least hairParts.Length entries.
	/// </summary>
	public float[] hairPartBrushSpeedMultipliers;

	/// <summary>
	/// Each value is cast to int and used as the blend shape index, so the meshes' blend shapes
	/// must come in this order: Messy 0, Tidy 1, TidyMessy 2, Wet 3, WetMessy 4, TidyWet 5.
	/// </summary>
	public enum HairBlendShape
	{
		Messy,
		Tidy,
		TidyMessy,
		Wet,
		WetMessy,
		TidyWet
	}

	public enum HairState
	{
		Brushing,
		Washing,
		Drying,
		DryingActive,
		Messy,
		Tidy,
		Wet,
		None
	}
	
	HairState _currHairState;
	public HairState currHairState
	{
		set
		{
			// This stops FinishBlendingToWetHair; the Wet case below may start a fresh one
			// afterward.
			StopAllCoroutines();
			switch (value)
			{
				case HairState.Brushing:
					if ((_currHairState != HairState.Messy) && (_currHairState != HairState.Brushing))
					{
						// After the first full drying, coming from a drying state keeps the
						// current shapes and weights instead of resetting them to fully messy.
						if ((_hasAlreadyDriedOnce) && ((_currHairState == HairState.Drying) || (_currHairState == HairState.DryingActive)))
						{
						}
						else
						{
							SetAllHairBlendShape(HairBlendShape.Messy);
							for (int i = 0; i < _hairMessyWeights.Length; i++)
							{
								_hairMessyWeights[i] = 1.0f;
								_hairTidyWeights[i] = 0.0f;
							}
						}
						// The first full drying is recorded here, on entry to Brushing, and not in
						// LateUpdate.
						if ((_hairDriedWeight == 1) && (!_hasAlreadyDriedOnce))
						{
							_hasAlreadyDriedOnce = true;
						}
					}
					break;
				case HairState.Washing:
					if ((_currHairState != HairState.Tidy) && (_currHairState != HairState.Washing))
					{
						// Washing starts from full tidy weights, which ShowerHit then lowers
						// toward 0 as the hair gets wet.
						SetAllHairBlendShape(HairBlendShape.Tidy);
						for (int i = 0; i < _hairTidyWeights.Length; i++)
						{
							_hairTidyWeights[i] = 1.0f;
						}
					}
					break;
				case HairState.DryingActive:
					if (!_hasAlreadyDriedOnce)
					{
						if ((_currHairState != HairState.Wet) && (_currHairState != HairState.DryingActive) && (_currHairState != HairState.Drying))
						{
							SetAllHairBlendShape(HairBlendShape.Wet);
						}
					}
					else
					{
						// After the first drying, the drying run starts from the tidy shape with
						// messy weights at 0; coming from Brushing keeps the brushed weights.
						if ((_currHairState != HairState.DryingActive) && (_currHairState != HairState.Drying) && (_currHairState != HairState.Brushing))
						{
							SetAllHairBlendShape(HairBlendShape.Tidy);
							for (int i = 0; i < _hairPartRenderers.Length; i++)
							{
								_hairMessyWeights[i] = 0.0f;
							}
						}
					}
					// The start boost is reset only on a fresh entry, not when DryingActive is
					// assigned again.
					if (_currHairState != HairState.DryingActive)
					{
						_currDryingStartSpeedMultiplier = dryingStartSpeedMultiplier;
					}
					break;
				case HairState.Drying:
					// LateUpdate does not advance Drying, so this case only fixes the meshes in
					// place.
					if (!_hasAlreadyDriedOnce)
					{
						if ((_currHairState != HairState.Wet) && (_currHairState != HairState.DryingActive) && (_currHairState != HairState.Drying))
						{
							SetAllHairBlendShape(HairBlendShape.Wet);
						}
						if (_hairDriedWeight == 1.0f)
						{
							SetAllHairBlendShape(HairBlendShape.Messy);
						}
					}
					else
					{
						// Coming from DryingActive, each part is redrawn at its current messy
						// weight, without the jitter.
						if (_currHairState == HairState.DryingActive)
						{
							for (int i = 0; i < _hairPartRenderers.Length; i++)
							{
								SetIntermediateBlendShapeToHairPart(HairBlendShape.Tidy, HairBlendShape.TidyMessy, HairBlendShape.Messy, _hairMessyWeights[i], _hairPartRenderers[i]);
							}
						}
						else if ((_currHairState != HairState.Drying) && (_currHairState != HairState.Brushing))
						{
							SetAllHairBlendShape(HairBlendShape.Tidy);
							for (int i = 0; i < _hairPartRenderers.Length; i++)
							{
								_hairMessyWeights[i] = 0.0f;
							}
						}
					}
					break;
				case HairState.Tidy:
					// Tidy and Messy only switch the shape and leave the per-part weights as they
					// are.
					SetAllHairBlendShape(HairBlendShape.Tidy);
					break;
				case HairState.Messy:
					SetAllHairBlendShape(HairBlendShape.Messy);
					break;
				case HairState.Wet:
					if (_currHairState != HairState.Washing)
					{
						SetAllHairBlendShape(HairBlendShape.Wet);
						for (int i = 0; i < _hairPartRenderers.Length; i++)
						{
							SetDarknessToHairPart(0.0f, _hairPartRenderers[i]);
						}
					}
					else
					{
						// From Washing, the remaining tidy weights are blended down over later
						// frames instead.
						StartCoroutine(FinishBlendingToWetHair());
					}
					break;
			}
			// This tests the old state, so leaving or reassigning DryingActive restores each
			// part's rest z angle and removes the wobble.
			if (_currHairState == HairState.DryingActive)
			{
				for (int i = 0; i < _hairPartRenderers.Length; i++)
				{
					_hairPartRenderers[i].transform.eulerAngles = new Vector3(_hairPartRenderers[i].transform.eulerAngles.x, _hairPartRenderers[i].transform.eulerAngles.y, _hairPartRendererZAngles[i]);
				}
			}
			_currHairState = value;
		}
		get
		{
			return _currHairState;
		}
	}

	SkinnedMeshRenderer[] _hairPartRenderers;
	/// <summary>
	/// Each part's value runs 0 to 1. Brushing raises it, and during washing it means dryness (1
	/// dry, 0 wet) and sets the material alpha.
	/// </summary>
	float[] _hairTidyWeights;
	/// <summary>
	/// This stays at 1 minus tidy while brushing, and LateUpdate raises it while drying after the
	/// first full dry.
	/// </summary>
	float[] _hairMessyWeights;
	/// <summary>
	/// Rest z Euler angles captured in Start, which the drying wobble jitters around.
	/// </summary>
	float[] _hairPartRendererZAngles;
	public float brushingSpeed = 1;
	public float showeringSpeed = 1;
	public float dryingSpeed = 1;
	public float dryingStartSpeedMultiplier = 2;
	/// <summary>
	/// Progress of the first drying, from 0 to 1. Only LateUpdate raises it, and nothing lowers it.
	/// </summary>
	float _hairDriedWeight;
	/// <summary>
	/// This serves as the ScreenToWorldPoint depth, so input maps onto the plane of the hair.
	/// </summary>
	float _averageHairDistanceToCamera;
	Vector3 _prevCombCenterPosition = Vector3.zero;
	Vector3 _combOffset = Vector3.zero;
	public float maxBrushEffectDistance = 0.5f;
	public float maxShowerEffectDistance = 0.5f;
	bool _isDragging;
	bool _hasAlreadyDriedOnce;
	float _currDryingStartSpeedMultiplier;
	
	public bool isHairDry
	{
		get
		{
			// Exact equality works because Mathf.Clamp01 caps the weight at exactly 1.
			return (_hairDriedWeight == 1.0f);
		}
	}

	public static CharacterHairMorpher instance;

	public void MouseDown(Vector3 InputPosition)
	{
	}

	public void MouseDrag(Vector3 InputPosition)
	{
	}

	public void MouseUp(Vector3 InputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition)
	{
	}
	
	/// <summary>
	/// Each hair part needs a SkinnedMeshRenderer, and Camera.main must exist.
	/// </summary>
	void Start ()
	{
		instance = this;
		
		_hairTidyWeights = new float[hairParts.Length];
		_hairMessyWeights = new float[hairParts.Length];
		_hairPartRendererZAngles = new float[hairParts.Length];
		_hairDriedWeight = 0;
		_hasAlreadyDriedOnce = false;
		_currDryingStartSpeedMultiplier = dryingStartSpeedMultiplier;
		_averageHairDistanceToCamera = 0;
		_hairPartRenderers = new SkinnedMeshRenderer[hairParts.Length];
		for (int i = 0; i < hairParts.Length; i++)
		{
			_hairPartRenderers[i] = hairParts[i].GetComponent<SkinnedMeshRenderer>();
			_averageHairDistanceToCamera += Mathf.Abs(hairParts[i].transform.position.z - Camera.main.transform.position.z);
			_hairPartRendererZAngles[i] = _hairPartRenderers[i].transform.eulerAngles.z;
		}
		if (hairParts.Length > 0)
		{
			// An empty hairParts leaves the distance at 0 instead of dividing by zero.
			_averageHairDistanceToCamera /= hairParts.Length;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	
	void LateUpdate()
	{
		if (_currHairState == HairState.DryingActive)
		{
			// The boost falls by dryingSpeedStartMultiplier*8 per second down to a floor of 1.
			// With the default of 2 it drops 16 per second and reaches 1 after 1/16 second.
			_currDryingStartSpeedMultiplier = Mathf.Clamp (_currDryingStartSpeedMultiplier - Time.deltaTime * dryingStartSpeedMultiplier*8, 1 , 1000);
			if (!_hasAlreadyDriedOnce)
			{
				// With dryingSpeed 1 and no boost, the weight rises 0.2 per second, so full
				// dryness takes 5 seconds.
				_hairDriedWeight = Mathf.Clamp01(_hairDriedWeight + Time.deltaTime*dryingSpeed*0.2f*_currDryingStartSpeedMultiplier);
				for (int i = 0; i < _hairPartRenderers.Length; i++)
				{
					// The random offset of ±0.025 adds flicker, and the blender clamps the result
					// back into 0 to 1.
					SetIntermediateBlendShapeToHairPart(HairBlendShape.Wet, HairBlendShape.WetMessy, HairBlendShape.Messy, _hairDriedWeight + Random.Range(-0.025f, 0.025f), _hairPartRenderers[i]);
					SetDarknessToHairPart(_hairDriedWeight, _hairPartRenderers[i]);
					// Each part sways about ±2 degrees around world z, phase-shifted by its local
					// x. Resetting the z angle first, to rest plus a random ±1.5, stops the
					// rotations from adding up.
					float angle = Mathf.Sin(Time.time*15 + _hairPartRenderers[i].transform.localPosition.x*5)*2;
					_hairPartRenderers[i].transform.eulerAngles = new Vector3(_hairPartRenderers[i].transform.eulerAngles.x, _hairPartRenderers[i].transform.eulerAngles.y, _hairPartRendererZAngles[i] + Random.Range(-1.5f, 1.5f));
					_hairPartRenderers[i].transform.RotateAround(_hairPartRenderers[i].transform.position, Vector3.forward, angle);
				}
			}
			else
			{
				for (int i = 0; i < _hairPartRenderers.Length; i++)
				{
					_hairMessyWeights[i] = Mathf.Clamp01(_hairMessyWeights[i] + Time.deltaTime*dryingSpeed*0.2f*_currDryingStartSpeedMultiplier);
					_hairTidyWeights[i] = 1.0f - _hairMessyWeights[i];
					SetIntermediateBlendShapeToHairPart(HairBlendShape.Tidy, HairBlendShape.TidyMessy, HairBlendShape.Messy, _hairMessyWeights[i] + Random.Range(-0.025f, 0.025f), _hairPartRenderers[i]);
					float angle = Mathf.Sin(Time.time*15 + _hairPartRenderers[i].transform.localPosition.x*5)*2;
					_hairPartRenderers[i].transform.eulerAngles = new Vector3(_hairPartRenderers[i].transform.eulerAngles.x, _hairPartRenderers[i].transform.eulerAngles.y, _hairPartRendererZAngles[i] + Random.Range(-1.5f, 1.5f));
					_hairPartRenderers[i].transform.RotateAround(_hairPartRenderers[i].transform.position, Vector3.forward, angle);
				}
			}
		}
	}
	
	public void CombPickedUp (Vector3 inputPosition, Vector3 combOffset)
	{
		_combOffset = combOffset;
		_combOffset.z = 0;
		_isDragging = true;
		// Storing the starting position makes the first MouseOver measure comb speed from the
		// pickup point.
		_prevCombCenterPosition = Camera.main.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, _averageHairDistanceToCamera)) + _combOffset;
	}

	public void CombMouseOver(Vector3 inputPosition, Vector3 combOffset)
	{
		MouseOver(inputPosition);
	}

	public void CombReleased ()
	{
		_isDragging = false;
	}

	/// <summary>
	/// Sets messy weights to 1 minus tidy and redraws each part on the messy-to-tidy blend. It does
	/// not update the stored comb position.
	/// </summary>
	public void PrepareForBrushing(Vector3 inputPosition)
	{
		Vector3 combCenterPosition = (Camera.main.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, _averageHairDistanceToCamera)) + _combOffset);
		float averageTidy = 0;
		float combVelocity = 0;
		if  (Time.deltaTime > 0.0f)
		{
			combVelocity = (_prevCombCenterPosition - combCenterPosition).magnitude/Time.deltaTime;
		}

		for (int i = 0; i < _hairPartRenderers.Length; i++)
		{
			float brushSpeed = combVelocity;

			brushSpeed *= 0;
			brushSpeed *= brushingSpeed*0.005f;

			_hairTidyWeights[i] = Mathf.Clamp01(_hairTidyWeights[i] + brushSpeed);

			_hairMessyWeights[i] = 1 - _hairTidyWeights[i];

			SetIntermediateBlendShapeToHairPart(HairBlendShape.Messy, HairBlendShape.TidyMessy, HairBlendShape.Tidy, 1 - _hairMessyWeights[i], _hairPartRenderers[i]);
			averageTidy += _hairTidyWeights[i];
		}
	}

	public void MouseOver (Vector3 inputPosition)
	{
		if (_currHairState != HairState.Brushing)
		{
			return;
		}
		Vector3 combCenterPosition = Camera.main.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, _averageHairDistanceToCamera)) + _combOffset;
		if (_isDragging)
		{
			float averageTidy = 0;
			float combVelocity = 0;
			if  (Time.deltaTime > 0.0f)
			{
				// Comb speed is world distance divided by frame time, and it is skipped when the
				// frame time is 0.
				combVelocity = (_prevCombCenterPosition - combCenterPosition).magnitude/Time.deltaTime;
			}
			
			for (int i = 0; i < _hairPartRenderers.Length; i++)
			{
				float brushSpeed = combVelocity;
				
				// Falloff is linear with distance. For example, speed 2 at distance 0.25 with a
				// maximum of 0.5 gives a factor of 0.5, then 2*0.5*0.005 = 0.005 per call at
				// multipliers of 1.
				brushSpeed *= (1.0f - Mathf.Clamp01((combCenterPosition - hairParts[i].transform.position).magnitude/maxBrushEffectDistance));
				brushSpeed *= brushingSpeed*0.005f * hairPartBrushSpeedMultipliers[i];

				_hairTidyWeights[i] = Mathf.Clamp01(_hairTidyWeights[i] + brushSpeed);
				
				_hairMessyWeights[i] = 1 - _hairTidyWeights[i];
				
				SetIntermediateBlendShapeToHairPart(HairBlendShape.Messy, HairBlendShape.TidyMessy, HairBlendShape.Tidy, 1 - _hairMessyWeights[i], _hairPartRenderers[i]);
				averageTidy += _hairTidyWeights[i];
			}
			if (_hairPartRenderers.Length > 0)
			{
				averageTidy /= _hairPartRenderers.Length;
				// An average of exactly 1 happens only when every part is clamped at 1.
				if (averageTidy == 1)
				{
					currHairState = HairState.Tidy;
				}
			}
		}
		// The position is stored even while not dragging, so the next speed is measured from the
		// last hover point.
		_prevCombCenterPosition = combCenterPosition;
	}

	public void ShowerHit(Vector3 currShowerPositionInWorld)
	{
		if (_currHairState != HairState.Washing)
		{
			return;
		}
		float averageWetness = 0;
		Vector3 currShowerPositionInWorldWithDistance = new Vector3(currShowerPositionInWorld.x, currShowerPositionInWorld.y, _averageHairDistanceToCamera);
		for (int i = 0; i < _hairPartRenderers.Length; i++)
		{
			float showerSpeed = Time.deltaTime;
			
			// Only x distance counts: a part directly under the shower gets the full rate, and one
			// maxShowerEffectDistance or farther away gets none.
			showerSpeed *= (1.0f - Mathf.Clamp01(Mathf.Abs(currShowerPositionInWorldWithDistance.x - hairParts[i].transform.position.x)/maxShowerEffectDistance));
			// At full effect and showeringSpeed 1, the weight falls 0.5 per second, so a part goes
			// from dry to wet in 2 seconds.
			showerSpeed *= showeringSpeed*0.5f;
			
			_hairTidyWeights[i] = Mathf.Clamp01(_hairTidyWeights[i] - showerSpeed);
			
			SetIntermediateBlendShapeToHairPart(HairBlendShape.Tidy, HairBlendShape.Wet, 1 - _hairTidyWeights[i], _hairPartRenderers[i]);
			SetDarknessToHairPart(_hairTidyWeights[i], _hairPartRenderers[i]);
			averageWetness += (1 - _hairTidyWeights[i]);
		}
		if (_hairPartRenderers.Length > 0)
		{
			averageWetness /= _hairPartRenderers.Length;
			if (averageWetness >= 0.9f)
			{
				currHairState = HairState.Wet;
			}
		}
	}
	
	/// <summary>
	/// Each frame this lowers every tidy weight by the frame time (1 per second), until the average
	/// wetness reaches 1 or a state change stops it.
	/// </summary>
	IEnumerator FinishBlendingToWetHair()
	{
		float averageWetness = 0;
		while (averageWetness < 1)
		{
			averageWetness = 0;
			for (int i = 0; i < _hairPartRenderers.Length; i++)
			{
				float showerSpeed = Time.deltaTime;
				
				_hairTidyWeights[i] = Mathf.Clamp01(_hairTidyWeights[i] - showerSpeed);
				
				SetIntermediateBlendShapeToHairPart(HairBlendShape.Tidy, HairBlendShape.Wet, 1 - _hairTidyWeights[i], _hairPartRenderers[i]);
				SetDarknessToHairPart(_hairTidyWeights[i], _hairPartRenderers[i]);
				averageWetness += (1 - _hairTidyWeights[i]);
			}
			if (_hairPartRenderers.Length > 0)
			{
				averageWetness /= _hairPartRenderers.Length;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// On every part, the chosen shape gets weight 100 and every other enum shape gets 0.
	/// </summary>
	void SetAllHairBlendShape(HairBlendShape hairBlendShape)
	{
		for (int i = 0; i < _hairPartRenderers.Length; i++)
		{
			foreach (HairBlendShape t in System.Enum.GetValues(typeof(HairBlendShape)))
			{
				if (t == hairBlendShape)
				{
					_hairPartRenderers[i].SetBlendShapeWeight((int)t, 100.0f);
				}
				else
				{
					_hairPartRenderers[i].SetBlendShapeWeight((int)t, 0);
				}
			}
		}
	}

	void SetDarknessToHairPart(float t, SkinnedMeshRenderer hairPartRenderer)
	{
		// RGB stays white and only the alpha changes; reading .material gives each renderer its
		// own material instance.
		hairPartRenderer.material.color = new Color(1, 1, 1, t);
	}

	/// <summary>
	/// Cross-fades two shapes whose weights sum to 100; for example, t = 0.3 gives the from shape
	/// 70 and the to shape 30. All other shapes keep their weights.
	/// </summary>
	void SetIntermediateBlendShapeToHairPart(HairBlendShape hairBlendShapeFrom, HairBlendShape hairBlendShapeTo, float t, SkinnedMeshRenderer hairPartRenderer)
	{
		hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeFrom, 100.0f - 100.0f*Mathf.Clamp01(t));
		hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeTo, 100.0f*Mathf.Clamp01(t));
	}

	/// <summary>
	/// The blend splits t at 0.5, so at most two shapes are nonzero. For example, t = 0.25 gives
	/// from 50 and middle 50, and t = 0.75 gives middle 50 and to 50.
	/// </summary>
	void SetIntermediateBlendShapeToHairPart(HairBlendShape hairBlendShapeFrom, HairBlendShape hairBlendShapeMiddle, HairBlendShape hairBlendShapeTo, float t, SkinnedMeshRenderer hairPartRenderer)
	{
		if (t < 0.5f)
		{
			hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeFrom, 100.0f - 100.0f*Mathf.Clamp01(t*2));
			hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeMiddle, 100.0f*Mathf.Clamp01(t*2));
			hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeTo, 0);
		}
		else
		{
			hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeFrom, 0);
			hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeMiddle, 100.0f - 100.0f*Mathf.Clamp01(t*2 - 1));
			hairPartRenderer.SetBlendShapeWeight((int)hairBlendShapeTo, 100.0f*Mathf.Clamp01(t*2 - 1));
		}
	}
}
