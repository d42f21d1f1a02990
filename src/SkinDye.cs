/*
 * Controls one dye ball that follows the finger, emits dye particles and marks each target object
 * once a particle lands on it. SkinDyes creates the ball, hands it the targets and forwards drag
 * positions. While the mouse button is held, Update moves the ball to the finger and sets
 * inAirNow, which LateUpdate consumes to switch emission, scale and particle pruning. When every
 * target has been touched, DressStates.dyed is set and the character smiles. Die stops emission
 * and destroys the ball after its last particle fades.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;

public class SkinDye : MonoBehaviour, TouchableInterface
{
    public GameObject dyePrefab;
    private ParticleSystem dyeParticleSystem;

    private GameObject dyeInstance;
    private SpriteRenderer spriteRenderer;
    public GameObject[] targetObjects;
    /// <summary>
    /// One flag per targetObjects entry, set once a particle lies inside that target's collider
    /// bounds and never cleared.
    /// </summary>
    private bool[] isTargetObjectsDyed;

    /// <summary>
    /// Set by Update while the ball is dragged and cleared by LateUpdate, so emission lasts only
    /// while dragging goes on.
    /// </summary>
    private bool inAirNow;
    private bool lastFrameWasDyed;

    private Vector3 inputPosition;
    private Vector3 tmpPosition;
    private float x;
    private float y;
    private float z;
    public float xOffsetOnMouseDrag;
    public float yOffsetOnMouseDrag;
    private Vector3 minXYZ;
    private Vector3 maxXYZ;

    public float sortingOrder = 200;
    public bool needToRotate = true;
    private float rotationSpeed = 20f; 

    public void MouseOver(Vector3 InputPosition)
    {
        
    }
    public void MouseExit(Vector3 InputPosition)
    {
        
    }

    private bool showedUp = true;
    private float duration = .2f;

    // Use this for initialization
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = 200;

        //particle system creation
        var changedPosition = gameObject.transform.position;
        // The particle object sits at z 10, the same depth Update gives it while moving.
        changedPosition.z = 10f;
        dyeInstance = Instantiate(dyePrefab, changedPosition, gameObject.transform.rotation);
        dyeInstance.transform.parent = gameObject.transform;
        dyeParticleSystem = dyeInstance.GetComponent<ParticleSystem>();
        dyeParticleSystem.enableEmission = false;

        // showedUp starts true, so this ShowDown does run and shrinks the ball to zero scale.
        ShowDown();

        // SkinDyes assigns targetObjects right after Instantiate, before this Start runs, so the
        // array is sized to the handed-over targets.
        isTargetObjectsDyed = new bool[targetObjects.Length];

        gameObject.GetComponent<Renderer>().enabled = false;
    }

    public void MouseDown(Vector3 inputPosition)
    {
        this.inputPosition = inputPosition;
    }
    public void MouseDrag(Vector3 inputPosition)
    {
        this.inputPosition = inputPosition;
    }
    public void MouseUp(Vector3 inputPosition)
    {
        this.inputPosition = inputPosition;
    }

    void CheckForBody()
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[dyeParticleSystem.particleCount];
        int count = dyeParticleSystem.GetParticles(particles);
        for (int i = 0; i < count; i++)
        {
            bool alreadyOnBody = false;
            for (int j = 0; j < targetObjects.Length; j++)
            {
                Vector3 particlePosition = particles[i].position;
                // Bounds.Contains tests all three axes, so the particle's z is set to the target's
                // depth and only x and y decide.
                particlePosition.z = targetObjects[j].transform.position.z;
                if (targetObjects[j].GetComponent<Collider2D>().bounds.Contains(particlePosition))
                {
                    alreadyOnBody = true;
                    isTargetObjectsDyed[j] = true;
                }
            }
            if (!alreadyOnBody)
            {
                // Particles outside every target get zero lifetime and vanish on SetParticles, so
                // dye shows only on the targets.
                particles[i].remainingLifetime = 0;
            }
        }
        dyeParticleSystem.SetParticles(particles, dyeParticleSystem.particleCount);
    }

    void LateUpdate()
    {
        // LateUpdate runs after Update, so it sees the inAirNow set this frame. With the button up
        // no new flag arrives, and the next LateUpdate turns emission off.
        if (inAirNow)
        {
            if(!GetComponent<Renderer>().enabled)
            {
                GetComponent<Renderer>().enabled = true;
            }

            if (!dyeParticleSystem.enableEmission)
            {
                dyeParticleSystem.enableEmission = true;
            }
            ShowUp();
            CheckForBody();

            if (inAirNow)
            {
                inAirNow = false;
            }
        }
        else
        {
            if (dyeParticleSystem.enableEmission)
            {
                dyeParticleSystem.enableEmission = false;
            }
            ShowDown();
            // Pruning goes on after emission stops, so particles still alive keep marking targets
            // and vanish off them.
            CheckForBody();
        }
    }
    // Update is called once per frame
    void Update()
    {
        if(needToRotate)
        {
            // Turns 20 degrees per frame, not per second, so the spin speed follows the frame
            // rate.
            gameObject.transform.Rotate(new Vector3(0f, 0f, 1f * rotationSpeed));
        }

        // The ball follows only while the left button is held and the pot holds a ball.
        if (SkinDyes.instance != null && SkinDyes.instance.dyeBallInstance != null && Input.GetMouseButton(0) == true)
        {
            PositionChange(inputPosition);
            gameObject.transform.position = tmpPosition;

            var changedPosition = tmpPosition;
            changedPosition.z = 10f;
            dyeInstance.transform.position = changedPosition;

            inAirNow = true;
        }

        // With no targets the array is empty and allTargetDyed stays true.
        bool allTargetDyed = true;
        foreach (bool val in isTargetObjectsDyed)
        {
            if (val == false)
            {
                allTargetDyed = false;
            }
        }
        // Both flags make the smile fire once; later balls see DressStates.dyed already set.
        if (allTargetDyed && !lastFrameWasDyed && !DressStates.instance.dyed)
        {
            DressStates.instance.dyed = true;
            lastFrameWasDyed = true;
            if(CharacterAnimationManager.instance != null)
            {
                CharacterAnimationManager.instance.MakeSmile(0.2f);
            }
        }
    }
    public void PositionChange(Vector3 inputPosition)
    {

        x = inputPosition.x;
        y = inputPosition.y;
        z = Camera.main.transform.position.z - gameObject.transform.position.z;
        tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));

        // The converted depth is dropped for the ball's own z, then the drag offsets shift x and
        // y.
        tmpPosition.z = gameObject.transform.position.z;
        tmpPosition.x += xOffsetOnMouseDrag;
        tmpPosition.y += yOffsetOnMouseDrag;

        // The screen corners in world space bound the ball; for a view spanning x from -5 to 5, a
        // point at 6.2 is clamped to 5.
        minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        if (tmpPosition.x < minXYZ.x)
        {
            tmpPosition.x = minXYZ.x;
        }
        else if (tmpPosition.x > maxXYZ.x)
        {
            tmpPosition.x = maxXYZ.x;
        }
        if (tmpPosition.y < minXYZ.y)
        {
            tmpPosition.y = minXYZ.y;
        }
        else if (tmpPosition.y > maxXYZ.y)
        {
            tmpPosition.y = maxXYZ.y;
        }
    }

    public void Die()
    {
        dyeParticleSystem.enableEmission = false;
        ShowDown();
        float timeForDeath = 0f; 
        inAirNow = false;

        ParticleSystem.Particle[] tmpParticles = new ParticleSystem.Particle[dyeParticleSystem.particleCount];
        dyeParticleSystem.GetParticles(tmpParticles);
        // Waits for the longest remaining particle lifetime: lifetimes of 0.3 and 1.2 give a
        // 1.2-second wait, and with no particles the wait is 0.
        for (int i = 0; i < tmpParticles.Length; i++)
        {
            if (tmpParticles[i].remainingLifetime >= timeForDeath)
            {
                timeForDeath = tmpParticles[i].remainingLifetime;
            }
        }

        StartCoroutine(DieAfter(timeForDeath));
    }

    IEnumerator DieAfter(float time)
    {
        yield return new WaitForSeconds(time); 
        Destroy(this.gameObject);
    }

    private void ShowUp()
    {
        // The showedUp flag keeps this per-frame call from restarting the grow tween; ShowDown
        // mirrors it for shrinking.
        if(!showedUp)
        {
            showedUp = true;
            HOTween.To(gameObject.transform, duration, new TweenParms()
                .Prop("localScale", new Vector3(1f, 1f, 1f))
                .Ease(EaseType.EaseOutBack));
        }      
    }

    private void ShowDown()
    {
        if(showedUp)
        {
            showedUp = false;
            HOTween.To(gameObject.transform, duration, new TweenParms()
                .Prop("localScale", new Vector3(0f, 0f, 1f))
                .Ease(EaseType.EaseInBack));
        }
    }
}
