/*
 * Wrinkled-garment logic: a deformable mesh blends, vertex by vertex, from a wrinkled start layout
 * to a smooth end layout wherever the iron passes. Once at most 20% of vertices remain off target,
 * AutoIron finishes the rest over one second. The item then plays a celebration, flips the cloth
 * with a shader sweep and waits for its bendable parts to be folded. When all report bent, a
 * second flip runs, the dress is marked ironed and this component disables itself. Iron drives
 * IronItem during drags; everything else runs from Update in a fixed order.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IroningItem : MonoBehaviour, TouchableInterface
{
    public MeshFilter editableMesh;
    public MeshFilter startMesh;
    public MeshFilter endMesh;
    /// <summary>
    /// Current vertex positions, written back to editableMesh after each change; index a matches
    /// startVerticles and endVerticles one to one.
    /// </summary>
    private Vector3[] acctualVerticles;
    private Vector3[] startVerticles;
    private Vector3[] endVerticles;
    /// <summary>
    /// Seconds of iron contact accumulated per vertex; it only grows, so ironing never reverts.
    /// </summary>
    private float[] verticleIroningTimer;
    private Texture2D tmpTex;
    public float maxDistanceToVertex;
    public float timeToBecomeIroned = 3f;
    public GameObject[] bendableObjects;
    public DressMover dressMover;
    public GameObject needToTurnOn, needToTurnOff;
    public bool completedIroning;
    public bool needToAutoIron;
    /// <summary>
    /// Vertex snapshot taken when hand ironing ends; AutoIron blends from it to the end layout.
    /// </summary>
    private Vector3[] lastIroningPosition;
    private float[] timerToAutoIron;
    private float timeToAutoIron = 1f;
    public Iron iron;
    public int countOfBendedParts;
    public bool bennded;

    private bool needBlinkLines;
    private float timerToBlink;
    private float timeToBlink = 4f;
    private float periodFreq = 2f;

    public GameObject objectWithTwoTextures;
    public Animator rotationObject;
    private bool changedSpeed;
    private bool afterRotationApplied;
    public GameObject touchObj;

    public Transform cloth;
    public Animator clothFlipAnimator;
    public AudioClip putClotheSound;

    /// <summary>
    /// Direction of the next Flip, 1 or -1; it reverses after each Flip, and
    /// AfterRotationAfterBending reads it as the phase.
    /// </summary>
    private int sign = 1;
    public Renderer clothRenderer;

    public void MouseOver(Vector3 InputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
    }

    void Start()
    {
        StartCoroutine(StartFunction());
    }

    /// <summary>
    /// Waits a frame before reading meshes, and reads start and end vertices by the same index, so
    /// both meshes need equal vertex counts and order.
    /// </summary>
    IEnumerator StartFunction()
    {
        yield return null;
        startVerticles = startMesh.mesh.vertices;
        endVerticles = endMesh.mesh.vertices;
        editableMesh.GetComponent<MeshFilter>().mesh.vertices = startMesh.mesh.vertices;
        // A copy of its own, so the ironing always blends from the untouched start layout.
        acctualVerticles = startMesh.mesh.vertices;
        verticleIroningTimer = new float[startVerticles.Length];
        tmpTex = (Texture2D)startMesh.GetComponent<Renderer>().material.mainTexture;
        yield return null;
        Vector2[] tmpXY = startMesh.mesh.uv;
        // Vertices whose UV lands on a fully transparent pixel of the start texture begin already
        // ironed. Example: UV (0.5, 0.25) on a 512x256 texture samples pixel (256, 64). GetPixel
        // needs the texture to be readable.
        for (int a = 0; a < endVerticles.Length; a++)
        {
            int x = (int) (tmpXY[a].x*tmpTex.width);
            int y = (int) (tmpXY[a].y*tmpTex.height);
            if (tmpTex.GetPixel(x, y).a == 0)
                acctualVerticles[a] = endVerticles[a];
        }
        yield return null;
        editableMesh.GetComponent<MeshFilter>().mesh.vertices = acctualVerticles;
        editableMesh.GetComponent<MeshFilter>().mesh.RecalculateNormals();
    }

    /// <summary>
    /// With ironed false only the editable mesh is shown; with true the finished look is switched
    /// on at once by swapping needToTurnOn and needToTurnOff.
    /// </summary>
    public void PrepareForIroning(bool ironed)
    {
        if (!ironed)
        {
            editableMesh.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            if (!needToTurnOn.activeInHierarchy)
            {
                needToTurnOn.SetActive(true);
            }

            if (needToTurnOff.activeInHierarchy)
            {
                needToTurnOff.SetActive(false);
            }
        }
    }

    public void IronItem(Vector3 tmpPosition)
    {
        // Ignored once auto ironing or completion has begun, and while the dress is in the bin or
        // already ironed, so extra drag calls do nothing.
        if (!needToAutoIron && !completedIroning && !dressMover.isInBin && !dressMover.isIroned)
        {
            for (int a = 0; a < endVerticles.Length; a++)
            {
                // Distance uses the vertex's current world position and only x and y, because the
                // Vector2 conversion drops z.
                Vector3 pointInWorldSpace = editableMesh.transform.TransformPoint(acctualVerticles[a]);
                if (Vector2.Distance(tmpPosition, pointInWorldSpace) <= maxDistanceToVertex)
                {
                    verticleIroningTimer[a] += Time.deltaTime;
                    // Lerp clamps at 1. With timeToBecomeIroned 3, a vertex under the iron for 1.5
                    // s in total sits halfway to its end position and stays at the end from 3 s
                    // on.
                    acctualVerticles[a] = Vector3.Lerp(startVerticles[a], endVerticles[a],
                        (verticleIroningTimer[a]/timeToBecomeIroned));
                }
            }
            editableMesh.GetComponent<MeshFilter>().mesh.vertices = acctualVerticles;
            editableMesh.GetComponent<MeshFilter>().mesh.RecalculateNormals();
            bool finishedIroning = true;
            int grey = 0;
            for (int a = 0; a < endVerticles.Length; a++)
            {
                // Exact equality: only vertices that reached the end, or started there, stop
                // counting as grey.
                if (Vector3.Distance(acctualVerticles[a], endVerticles[a]) != 0f)
                {
                    grey++;
                }
            }
            // Hand ironing ends at 80% coverage. Example: 100 vertices with 20 grey gives 0.2, not
            // above 0.2, so it finishes; 21 grey does not.
            if ((float)grey/startVerticles.Length > 0.2f)
            {
                finishedIroning = false;
            }

            if (finishedIroning)
            {
                needToAutoIron = true;
                // Snapshot of the mesh as left by hand; a fresh zero timer per vertex makes every
                // vertex travel for the same one second.
                lastIroningPosition = editableMesh.GetComponent<MeshFilter>().mesh.vertices;
                timerToAutoIron = new float[lastIroningPosition.Length];
            }
        }
    }

    void AutoIron()
    {
        if (!completedIroning && needToAutoIron)
        {
            for (int a = 0; a < lastIroningPosition.Length; a++)
            {
                timerToAutoIron[a] += Time.deltaTime;
                acctualVerticles[a] = Vector3.Lerp(lastIroningPosition[a], endVerticles[a], timerToAutoIron[a]/timeToAutoIron);
            }
            editableMesh.GetComponent<MeshFilter>().mesh.vertices = acctualVerticles;
            editableMesh.GetComponent<MeshFilter>().mesh.RecalculateNormals();
            // This local hides the field; the field is set only further down, once the iron is no
            // longer being dragged.
            bool completedIroning = true;
            for (int a = 0; a < endVerticles.Length; a++)
            {
                // All timers start together and grow equally, so every vertex snaps to the end in
                // the same frame.
                if (timerToAutoIron[a] >= timeToAutoIron)
                {
                    acctualVerticles[a] = endVerticles[a];
                }
                else
                {
                    completedIroning = false;
                }
            }
            editableMesh.GetComponent<MeshFilter>().mesh.vertices = acctualVerticles;
            editableMesh.GetComponent<MeshFilter>().mesh.RecalculateNormals();

            // Called every frame until done, which CompleteAnimation tolerates by ignoring calls
            // while its effect runs; m_Instance must exist by then.
            if (!completedIroning)
            {
                CompleteAnimation.m_Instance.Animate();
            }

            // While the iron is still dragged this keeps running each frame with vertices held at
            // the end, and it finishes on release.
            if (completedIroning && !iron.isDraggingNow)
            {
                needToAutoIron = false;
                this.completedIroning = true;

                StartCoroutine(SmileAfter(1f));

                // The flip starts 0.2 s and the smile 1 s after this frame.
                StartCoroutine(RotateAfter(0.2f));
            }
        }
    }

    IEnumerator SmileAfter(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (CharacterAnimationManager.instance != null)
        {
            CharacterAnimationManager.instance.MakeSmile(0.2f, true);
        }
    }

    IEnumerator RotateAfter(float time)
    {
        yield return new WaitForSeconds(time);

        if (!needToTurnOn.activeInHierarchy)
        {
            needToTurnOn.SetActive(true);
        }
        if (!rotationObject.enabled)
        {
            rotationObject.enabled = true;
        }
        StartCoroutine(Flip());
        if (needToTurnOff.activeInHierarchy)
        {
            needToTurnOff.SetActive(false);
        }
        // rotationObject is itself an Animator, so this test holds whenever rotationObject is set;
        // the bendable parts reappear 0.7 s later.
        if ((rotationObject.GetComponent<Animator>() != null))
        {
            StartCoroutine(CompleteIn(0.7f));
        }
        yield return null;
    }

    IEnumerator CompleteIn(float time)
    {
        yield return new WaitForSeconds(time);

        foreach (GameObject obj in bendableObjects)
        {
            obj.SetActive(true);
        }
        yield return null;
    }

    void CheckAnimation()
    {
        // Runs once: when every bendable part reports bended, they are hidden and bennded latches
        // true. An empty bendableObjects array counts as all bent.
        if (!bennded && IsAllBended())
        {
            bennded = true;
            foreach (GameObject obj in bendableObjects)
            {
                obj.SetActive(false);
            }
        }
    }

    bool IsAllBended()
    {
        foreach (GameObject obj in bendableObjects)
        {
            // Each bendable object needs a BendIronedItem component, or this throws.
            if (!obj.GetComponent<BendIronedItem>().bended)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Order within a frame: bending is detected before the second flip is started, and the
    /// rotation check then reads the flags those steps set.
    /// </summary>
    void Update()
    {
        AutoIron();
        CheckAnimation();
        TurnOnRotationAfterBending();
        AfterRotationAfterBending();
        BlinkLines();
    }

    void SetBlinkLines()
    {
        needBlinkLines = true;
    }

    /// <summary>
    /// For timeToBlink (4) seconds, the second material's _SecondTexAlpha pulses as |sin(2t)|,
    /// peaking near t = 0.79 s and every 1.57 s after; the last frame writes once more and stops.
    /// </summary>
    void BlinkLines()
    {
        if (needBlinkLines)
        {
            timerToBlink += Time.deltaTime;
            if (timerToBlink <= timeToBlink)
            {
                objectWithTwoTextures.GetComponent<Renderer>().materials[1].SetFloat("_SecondTexAlpha", Mathf.Abs(Mathf.Sin(timerToBlink*periodFreq)));
            }
            else
            {
                objectWithTwoTextures.GetComponent<Renderer>().materials[1].SetFloat("_SecondTexAlpha", Mathf.Abs(Mathf.Sin(timerToBlink*periodFreq)));
                needBlinkLines = false;
            }
        }
    }

    void TurnOnRotationAfterBending()
    {
        // Starts the second flip once, after bending; sign at that moment decides its sweep
        // direction.
        if (bennded && !changedSpeed)
        {
            dressMover.GetComponent<DressMover>().SetScaleOnRotation();
            changedSpeed = true;
	        StartCoroutine(Flip());
        }
    }

    void AfterRotationAfterBending()
    {
        if (rotationObject.enabled)
        {
            // A normalized time of 0.99 or more on layer 0 counts as the end of the rotation clip.
            if (rotationObject.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f && sign > 0)
            {
                if (!bennded)
                {
                    // Before bending, the rotation is frozen near its end by replaying it at 0.98
                    // with speed 0.
                    rotationObject.Play("RotateIronedDress", 0, 0.98f);
                    rotationObject.speed = 0;
                }
            }
            else if (rotationObject.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f && sign < 0 && bennded && !afterRotationApplied)
            {
                // The final step for this item: touch is re-enabled, the DressMover is marked
                // ironed and this component is disabled, so Update stops.
                afterRotationApplied = true;
                rotationObject.enabled = false;
                touchObj.SetActive(true);
                Debug.Log("complete");
                dressMover.GetComponent<DressMover>().isIroned = true;
                enabled = false;
                StartCoroutine(SmileAfter(0f));
            }
        }
    }

    private IEnumerator Flip()
    {
        // AudioPlayer.instance is used without a check here, so it must exist whenever a flip
        // starts.
        AudioPlayer.instance.PlayOneShot(putClotheSound, 0.7f, 1f);
        // The cloth turns 180 degrees about Y at once; the shader sweep below covers the change.
        cloth.localEulerAngles += new Vector3 ( 0.0f, 180.0f, 0.0f );

        foreach (Material m in clothRenderer.materials)
        {
            m.SetFloat ( "_Amount", 0.0f );
        }
        float timer = 0.0f;
	    clothFlipAnimator.Play("RotateIronedDress", 0, 0f);
	    clothFlipAnimator.speed = 1f;
	    while ( timer < 1.0f )
        {
            timer += Time.deltaTime;
            float offset = 10;
            if ( sign > 0 )
            {
                // _Offset sweeps from -4 to 4 over one second, or from 4 to -4 when sign is
                // negative; the start value 10 is always overwritten.
                offset = Mathf.Lerp ( -4.0f, 4.0f, timer/1.0f );
            }
            else
            {
                offset = Mathf.Lerp ( 4.0f, -4.0f, timer/1.0f );
            }
            // _Amount rises over the first 0.25 s, holds at 1 and falls over the last 0.25 s.
            // Example: timer 0.1 gives 0.4, 0.5 gives 1, and 0.9 gives 1 - 0.6 = 0.4.
            float amount = Mathf.Clamp01 ( timer * 4.0f ) - Mathf.Clamp01 ( timer * 4.0f - 3.0f );

            foreach (Material m in clothRenderer.materials)
            {
                m.SetFloat ( "_Offset", offset );
                m.SetFloat ( "_Amount", amount );
                m.SetFloat ( "_Sign", (float)sign );
            }
            yield return null;
        }
        // Reversing sign makes the next flip sweep the other way.
        sign *= -1;
    }

    public void MouseDown(Vector3 inputPosition)
    {
    }

    public void MouseDrag(Vector3 inputPosition)
    {
    }

    public void MouseUp(Vector3 inputPosition)
    {
    }
}
