using UnityEngine;

/// <summary>
/// The toothbrush. Pasta puts paste on it (TurnOnPasta). Dragged with paste so that its head moves
/// over the mouth (the MouthSoaps area), it brushes: the character plays its teeth-brush loop, foam
/// grows in the mouth and the dirt on the teeth fades. After timeToCleanTeeth seconds of brushing
/// the teeth are clean: washedTeeths is set, the paste is used up and the teeth stars sparkle.
/// Without paste the brush does nothing to the teeth.
/// </summary>
public class ToothBrush : Returnable2DObject, TouchableInterface
{
	public bool isPastaOnIt;
	public GameObject pastaOnBrushObj;
	public GameObject brushHead;
	public MouthSoaps mouthSoaps;
	public float foamRandomRange = 0.3f;
	public GameObject[] teethForDirt;
	public GameObject[] teethBlinkStars;
	public float timeToCleanTeeth = 3f;
	private float timerToCleanTeeth;
	private Vector3 lastBrushHeadPosition;
	private bool brushingNow;

	public override void Start()
	{
		base.Start();
		pastaOnBrushObj.SetActive(isPastaOnIt);
	}

	public void TurnOnPasta()
	{
		isPastaOnIt = true;
		pastaOnBrushObj.SetActive(true);
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		base.MouseDown(inputPosition);
		lastBrushHeadPosition = brushHead.transform.position;
		// Like the other sink tools, picking up the brush turns the tap off.
		if (SinkTap.instance != null)
		{
			SinkTap.instance.Close();
		}
	}

	public override void MouseDrag(Vector3 inputPosition)
	{
		base.MouseDrag(inputPosition);
		bool overMouth = false;
		RaycastHit2D[] hits = Physics2D.RaycastAll(brushHead.transform.position, Camera.main.transform.forward);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider != null && hit.collider.gameObject == mouthSoaps.gameObject)
			{
				overMouth = true;
			}
		}
		bool moved = brushHead.transform.position != lastBrushHeadPosition;
		lastBrushHeadPosition = brushHead.transform.position;

		if (overMouth && isPastaOnIt)
		{
			if (moved)
			{
				Brush();
			}
		}
		else
		{
			StopBrushing();
		}
	}

	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
		StopBrushing();
	}

	void Brush()
	{
		brushingNow = true;
		if (CharacterAnimationManager.instance != null)
		{
			CharacterAnimationManager.instance.MakeStartTeethBrushLOOP(0.2f, true);
		}

		Vector3 foamPosition = brushHead.transform.position;
		foamPosition.x = Random.Range(foamPosition.x - foamRandomRange, foamPosition.x + foamRandomRange);
		foamPosition.y = Random.Range(foamPosition.y - foamRandomRange, foamPosition.y + foamRandomRange);
		mouthSoaps.FlowShampoo(foamPosition);

		timerToCleanTeeth += Time.deltaTime;
		foreach (GameObject teethDirt in teethForDirt)
		{
			SpriteRenderer dirtRenderer = teethDirt.GetComponent<SpriteRenderer>();
			Color color = dirtRenderer.color;
			color.a = Mathf.Clamp01(1f - timerToCleanTeeth / timeToCleanTeeth);
			dirtRenderer.color = color;
		}

		if (timerToCleanTeeth >= timeToCleanTeeth)
		{
			isPastaOnIt = false;
			pastaOnBrushObj.SetActive(false);
			if (SinkSceneStates.instance != null)
			{
				SinkSceneStates.instance.washedTeeths = true;
			}
			foreach (GameObject star in teethBlinkStars)
			{
				star.SetActive(true);
			}
			StopBrushing();
		}
	}

	void StopBrushing()
	{
		if (brushingNow)
		{
			brushingNow = false;
			if (CharacterAnimationManager.instance != null)
			{
				CharacterAnimationManager.instance.MakeStopTeehtBrush(0.2f, true);
			}
		}
	}
}
