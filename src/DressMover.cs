/*
 * Moves one garment through bin, drag, table and drawer. It bounces in the bin as a reminder,
 * glides to the table to be ironed, and once ironed can be dragged again and dropped in its drawer
 * or back on the table. Input callbacks and setters only raise flags and store start points. Each
 * frame, Update runs MoveItem, Scale and PositionScaleSmoothly, which act on those flags with
 * timers and clear them when finished. LateUpdate keeps the garment on binParentTransform while it
 * is in the bin.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class DressMover : MonoBehaviour, TouchableInterface {

    public AudioClip takeClotheSound;
    public AudioClip putClotheToTable;
    public AudioClip putClotheToDrawer;

    public bool isIroned;
    public bool isInBin = true;
    public bool isInDresser;

    /// <summary>
    /// The drag depth is beforeTableZOrder until the first landing on the table sets
    /// onTableZOrderNow, and onTableZOrder after that; MoveItem also uses onTableZOrder as the
    /// table's target z.
    /// </summary>
    private bool onTableZOrderNow;
    private float onTableZOrder = -9f; 
    private float beforeTableZOrder = -7f;
    public bool needToPlayAutoReminder;

    /// <summary>
    /// Local positions for binParentTransform in the reminder bounce: it rises to onTopPosition
    /// over one second, then returns to onBottomPosition.
    /// </summary>
    public Vector3 onTopPosition;
    public Vector3 onBottomPosition;

    /// <summary>
    /// World offsets added to the pointer position in PositionChange; the AfterIroning pair
    /// replaces them once isIroned is true.
    /// </summary>
    public float xOffset = -2f;
    public float yOffset = 2f;
    public float xOffsetAfterIroning;
    public float yOffsetAfterIroning;
    /// <summary>
    /// Target scales for each state, read by Scale and Update; the AfterBending variants apply once
    /// the IroningItem's bennded flag is set.
    /// </summary>
    public Vector3 startingScale = new Vector3(0, 0, 1);
    public Vector3 inAirScale = new Vector3(.6f, .6f, 1f);
    public Vector3 inAirScaleAfterBending = new Vector3(1f, 1f, 1f);
    public Vector3 onTableScale = new Vector3(1, 1, 1);
    public Vector3 onTableScaleAfterBending = new Vector3(1f, 1f, 1f);
    public Vector3 inDresserScale = new Vector3(.8f, .8f, 1f);

    /// <summary>
    /// Assigned at spawn by ClotheStateReset; SetComeToTable destroys its GameObject and sets it to
    /// null, which ends the following done in LateUpdate.
    /// </summary>
    [System.NonSerialized]
    public Transform binParentTransform;
    protected float x;
    protected float y;
    protected float z;
    protected Vector3 minXYZ;
    protected Vector2 maxXYZ;
    public bool isScalingOnPressNRelease = true;
    public float scaleSpeed = 5f;
    public float distanceToStartScalingThenNeeded = 1f;
    public GameObject bin;
    private bool needComeToBin;
    public GameObject dresser;
    private bool needComeToDresser;
    public GameObject table;
    private bool needComeToTable;
    private bool needToScaleToStartingScale;
    private bool needToScaleToInAirScale;
    private bool needToScaleToTableScale;
    private bool needToScaleToDresserScale;
    public GameObject scalableObject;
    /// <summary>
    /// Smooth-follow state: after a pickup, PositionScaleSmoothly lerps from positionOnMouseDown
    /// toward LastPositionOnHandToComeSmoothly over timeToSmoothFollow (0.1 s), then hands over to
    /// direct positioning.
    /// </summary>
    private Vector3 LastPositionOnHandToComeSmoothly;
    private float timeToSmoothFollow = 0.1f;
    private bool isLerpingOnPositionChange = true;
    private float timerToSmoothFollow = 0;
    private Vector3 positionOnMouseDown;
    private bool needToSmoothPositionChange;
    public bool needToFollowSmoothly;
    /// <summary>
    /// After SetScaleOnRotation, Update lerps the scale from onTableScale to
    /// onTableScaleAfterBending over timeToRotationScale (0.5 s).
    /// </summary>
    private float timerToRotationScale = 0;
    private float timeToRotationScale = .5f;
    public bool needToScaleOnRotation;
    public GameObject ironningItemRoot;
    public Vector3 positionOnLastMouseUp;
    private Vector3 positionOnLastDragingToDresserFrame;
    public Vector3 rotationOnLastMouseUp;
    private Vector3 onTableRotation;
    public Vector3 scaleOnLastMouseUp;
    /// <summary>
    /// Shared by all three MoveItem branches; each branch resets it to 0 when its move ends.
    /// </summary>
    private float timerToCome;
    public float timeToCome;
    public GameObject touchObject;
    private bool isDraggingNow;

    private Vector3 tmpPosition;
    private bool firstUpdate = true;

    public Shuffle shuffle;
    public MeshRenderer toEnableObject;
    public GameObject toDisableObject;

    public void MouseOver(Vector3 InputPosition) {
    }

    public void MouseExit(Vector3 InputPosition) {
    }

    public void SetPlayReminder() {
        // Starts a bounce only while the garment rests in the bin, is not being dragged and is not
        // already bouncing; the flag blocks another start until StopPlayAutoReminder clears it
        // four seconds later.
        if(!needToPlayAutoReminder && !isDraggingNow && isInBin) {
            toEnableObject.enabled = true;
            needToPlayAutoReminder = true;
            PlayReminder();
        }
    }

    private void PlayReminder() {
        if(needToPlayAutoReminder) {
            // Both tweens are created together; the two-second Delay on the second one leaves a
            // one-second pause at the top after the one-second rise, and the descent ends at three
            // seconds.
            HOTween.To(binParentTransform, 1, new TweenParms().Prop("localPosition", onTopPosition).Ease(EaseType.EaseInOutQuad));
            HOTween.To(binParentTransform, 1, new TweenParms().Delay(2).Prop("localPosition", onBottomPosition).Ease(EaseType.EaseInOutQuad));
            StartCoroutine(StopPlayAutoReminder(4));
        }
    }

    /// <summary>
    /// After the given wait it clears the flag and kills any tween left on binParentTransform, so a
    /// later SetPlayReminder can start a fresh bounce.
    /// </summary>
    private IEnumerator StopPlayAutoReminder(float time) {
        yield return new WaitForSeconds(time);
        if (needToPlayAutoReminder) {
            needToPlayAutoReminder = false;
        }
        HOTween.Kill(binParentTransform);
        yield return null;
    }

    public void OnPickupFromBin(Vector3 inputPosition) {
        if (AudioPlayer.instance != null && takeClotheSound != null) {
            AudioPlayer.instance.PlayOneShot(takeClotheSound, 0, 1);
        }

        // Stops the bounce, leaves the bin state and starts a smooth follow from the current
        // position, so the first PositionChange glides over 0.1 s instead of jumping to the
        // pointer.
        needToPlayAutoReminder = false;
        HOTween.Kill(binParentTransform);
        needToScaleToInAirScale = true;
        isInBin = false;
        toEnableObject.enabled = true;

        needToFollowSmoothly = true;
        isDraggingNow = true;
        positionOnMouseDown = gameObject.transform.position;
        timerToSmoothFollow = 0;

        PositionChange(inputPosition);
    }

    public void OnPickupFromTable() {
        needToScaleToInAirScale = true;
    }

    /// <summary>
    /// Turns a screen point into a clamped world target and passes it to SetPositionChangeSmooth.
    /// Example: an unironed garment whose pointer maps to (3, 1), with the default offsets (-2, 2),
    /// gets the target (1, 3) before clamping.
    /// </summary>
    public void PositionChange(Vector3 inputPosition) {
        x = inputPosition.x;
        y = inputPosition.y;
        // ScreenToWorldPoint takes a depth as z; here that depth is the camera's z minus the
        // garment's z.
        z = Camera.main.gameObject.transform.position.z - gameObject.transform.position.z;

        tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));

        if (!onTableZOrderNow) {
            tmpPosition.z = beforeTableZOrder;
        } else {
            tmpPosition.z = onTableZOrder;
        }

        if (isIroned) {
            tmpPosition.x += xOffsetAfterIroning;
            tmpPosition.y += yOffsetAfterIroning;
        } else {
            tmpPosition.x += xOffset;
            tmpPosition.y += yOffset;
        }

        // Only the x and y of these screen corners are compared below; maxXYZ is a Vector2, so its
        // z is dropped.
        minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

        if (tmpPosition.x < minXYZ.x) {
            tmpPosition.x = minXYZ.x;
        } else if (tmpPosition.x > maxXYZ.x) {
            tmpPosition.x = maxXYZ.x;
        }

        if (tmpPosition.y < minXYZ.y) {
            tmpPosition.y = minXYZ.y;
        } else if (tmpPosition.y > maxXYZ.y) {
            tmpPosition.y = maxXYZ.y;
        }

        SetPositionChangeSmooth(tmpPosition);
    }

    public void SetComeToBin() {
        needToScaleToStartingScale = true;
        needComeToBin = true;
    }

    public void SetComeToDresser() {
        needToScaleToDresserScale = true;
        needComeToDresser = true;
    }

    public void SetComeToTable() {
        // The temporary bin parent is destroyed because the garment has left its bin slot; the
        // current rotation becomes the start of the table rotation lerp in MoveItem.
        if (binParentTransform != null) {
            Destroy(binParentTransform.gameObject);
        }
        binParentTransform = null;

        needToScaleToTableScale = true;
        needComeToTable = true;
        rotationOnLastMouseUp = gameObject.transform.eulerAngles;
        scaleOnLastMouseUp = gameObject.transform.localScale;
    }

    /// <summary>
    /// Each frame serves only the first raised flag, checked in the order table, air, bin, dresser.
    /// localScale moves toward the target by at most scaleSpeed*deltaTime, for example 0.083 at 60
    /// fps with the default 5, and the flag clears on exact arrival, which MoveTowards reaches.
    /// Table, bin and dresser scaling wait until the garment is within
    /// distanceToStartScalingThenNeeded of the target in x and y.
    /// </summary>
    public void Scale() {
        if (isScalingOnPressNRelease) {
            if (needToScaleToTableScale) {
                if ((Vector2.Distance(scalableObject.transform.position, table.transform.position)) < distanceToStartScalingThenNeeded) {
                    if (!ironningItemRoot.GetComponent<IroningItem>().bennded) {
                        scalableObject.transform.localScale = Vector3.MoveTowards(scalableObject.transform.localScale, onTableScale, scaleSpeed * Time.deltaTime);
                        if (scalableObject.transform.localScale == onTableScale) {
                            // Landing also clears the air flag, otherwise the lower-priority air
                            // branch would grow the garment back to air scale on the next frames.
                            needToScaleToInAirScale = false;
                            needToScaleToTableScale = false;
                        }
                    } else { //bended
                        scalableObject.transform.localScale = Vector3.MoveTowards(scalableObject.transform.localScale, onTableScaleAfterBending, scaleSpeed * Time.deltaTime);
                        if (scalableObject.transform.localScale == onTableScaleAfterBending) {
                            needToScaleToInAirScale = false;
                            needToScaleToTableScale = false;
                        }
                    }
                }
            } else if (needToScaleToInAirScale) {
                if (!ironningItemRoot.GetComponent<IroningItem>().bennded) {
                    scalableObject.transform.localScale = Vector3.MoveTowards(scalableObject.transform.localScale, inAirScale, scaleSpeed * Time.deltaTime);
                    if (scalableObject.transform.localScale == inAirScale) {
                        needToScaleToInAirScale = false;
                    }
                } else { //bended
                    scalableObject.transform.localScale = Vector3.MoveTowards(scalableObject.transform.localScale, inAirScaleAfterBending, scaleSpeed * Time.deltaTime);
                    if (scalableObject.transform.localScale == inAirScaleAfterBending) {
                        needToScaleToInAirScale = false;
                    }
                }
            } else if (needToScaleToStartingScale) {
                if ((Vector2.Distance(scalableObject.transform.position, bin.transform.position)) < distanceToStartScalingThenNeeded) {
                    scalableObject.transform.localScale = Vector3.MoveTowards(scalableObject.transform.localScale, startingScale, scaleSpeed * Time.deltaTime);
                    if (scalableObject.transform.localScale == startingScale) {
                        needToScaleToStartingScale = false;
                    }
                }
            } else if (needToScaleToDresserScale) {
                if ((Vector2.Distance(scalableObject.transform.position, shuffle.transform.position)) < distanceToStartScalingThenNeeded) {
                    scalableObject.transform.localScale = Vector3.MoveTowards(scalableObject.transform.localScale, inDresserScale, scaleSpeed * Time.deltaTime);
                    if (scalableObject.transform.localScale == inDresserScale) {
                        needToScaleToDresserScale = false;
                        // The air flag is cleared here for the same reason as on the table.
                        needToScaleToInAirScale = false;
                    }
                }
            }

        }
    }

    public void PositionScaleSmoothly() {
        // Example: 0.05 s after a pickup the garment is halfway from positionOnMouseDown to the
        // latest drag target; at 0.1 s the flags clear and later drags set the position directly.
        if(isLerpingOnPositionChange && needToFollowSmoothly && needToSmoothPositionChange) {
            timerToSmoothFollow += Time.deltaTime;
            gameObject.transform.position = Vector3.Lerp(positionOnMouseDown, LastPositionOnHandToComeSmoothly, timerToSmoothFollow / timeToSmoothFollow);
            if (timerToSmoothFollow >= timeToSmoothFollow) {
                timerToSmoothFollow = 0;
                needToSmoothPositionChange = false;
                needToFollowSmoothly = false;
            }
        }
    }

    public void SetPositionChangeSmooth(Vector3 tmpPosition) {
        // While a smooth follow runs, only the target is updated; once it has ended, the position
        // is applied at once.
        if (isLerpingOnPositionChange) {
            needToSmoothPositionChange = true;
            LastPositionOnHandToComeSmoothly = tmpPosition;
        }
        if (!needToFollowSmoothly) {
            gameObject.transform.position = tmpPosition;
        }
    }

    void Update() {
        if (firstUpdate) {
            firstUpdate = false;
            // The fallback pickup sound is looked up once, on the first frame, and not on every
            // pickup.
            if(takeClotheSound == null && SceneSounds.instance != null && SceneSounds.instance.burpSound != null) {
                takeClotheSound = SceneSounds.instance.burpSound;
            }
        }

        // Moving comes before scaling, so Scale's distance checks see the position MoveItem set
        // this frame.
        MoveItem();
        Scale();
        PositionScaleSmoothly();
        
        // OpenNDisable is called every frame while an ironed garment is not yet in the dresser;
        // setting isInDresser stops it.
        if(isIroned && !isInDresser) {
            shuffle.OpenNDisable();
        }

        if (needToScaleOnRotation) {
            timerToRotationScale += Time.deltaTime;
            if (timerToRotationScale >= timeToRotationScale) {
                needToScaleOnRotation = false;
            }
            // Vector3.Lerp clamps its factor to 1, so the last frame lands exactly on
            // onTableScaleAfterBending even when the timer overshoots.
            scalableObject.transform.localScale = Vector3.Lerp(onTableScale, onTableScaleAfterBending, timerToRotationScale / timeToRotationScale);
        }
    }

    void LateUpdate() {
        // Keeps the garment on its slot parent, including the reminder bounce, while it is in the
        // bin; once the parent is nulled this stops.
        if (binParentTransform != null && isInBin) {
            transform.position = binParentTransform.position;
        }
    }

    public void SetScaleOnRotation() {
        needToScaleOnRotation = true;
    }

    /// <summary>
    /// Only one move runs per frame, checked in the order bin, table, dresser. Each move lerps from
    /// positionOnLastMouseUp, which MouseUp stores after choosing the destination.
    /// </summary>
    private void MoveItem() {
        if (needComeToBin) {
            timerToCome += Time.deltaTime;
            Vector3 tmp = bin.transform.position;
            // The garment keeps its own z, so only x and y travel toward the bin.
            tmp.z = gameObject.transform.position.z;
            gameObject.transform.position = Vector3.Lerp(positionOnLastMouseUp, tmp, timerToCome / timeToCome);

            // The lerp factor reaches 1 before this test passes, so the garment already sits on
            // the target when the move ends.
            if (timerToCome > timeToCome) {
                timerToCome = 0;
                isInBin = true;
                needComeToBin = false;
                toEnableObject.enabled = false;
            }
        } else if (needComeToTable) {
            timerToCome += Time.deltaTime;

            Vector3 tmp = table.transform.position;
            tmp.z = onTableZOrder;

            gameObject.transform.position = Vector3.Lerp(positionOnLastMouseUp, tmp, timerToCome / timeToCome);

            onTableRotation.z = 0;
            onTableRotation.y = 0;
            // The table pose is always 35 degrees about x; it is lerped from the angles saved in
            // SetComeToTable.
            onTableRotation.x = 35;
            gameObject.transform.eulerAngles = Vector3.Lerp(rotationOnLastMouseUp, onTableRotation, timerToCome / timeToCome);

            if (timerToCome > timeToCome) {
                if (AudioPlayer.instance != null && putClotheToTable != null) {
                    AudioPlayer.instance.PlayOneShot(putClotheToTable, 0, 1);
                }
                timerToCome = 0;
                isInBin = false;
                onTableZOrderNow = true;
                needComeToTable = false;
                // On the first arrival (not yet ironed) the item is prepared with false and the
                // character smiles; a return after ironing passes true.
                if (!isIroned) {
                    ironningItemRoot.GetComponent<IroningItem>().PrepareForIroning(false);
                    if (CharacterAnimationManager.instance != null) {
                        CharacterAnimationManager.instance.MakeSmile(0.2f, true);
                    }
                } else {
                    ironningItemRoot.GetComponent<IroningItem>().PrepareForIroning(true);
                }
            }
        } else if (needComeToDresser) {
            // Two phases of timeToCome each: first the garment rises to 3 units above the drawer
            // while turning to 90 degrees about z, then it drops to 1 unit below the drawer's y.
            // With timeToCome 1, at 1.5 s the descent factor is (1 - (2 - 1.5)) / 1 = 0.5, halfway
            // down.
            timerToCome += Time.deltaTime;

            Vector3 tmp = shuffle.gameObject.transform.position;
            tmp.z = shuffle.gameObject.transform.position.z - .1f;
            if (timerToCome <= timeToCome) {
                tmp.y = shuffle.gameObject.transform.position.y + 3f;
                gameObject.transform.position = Vector3.Lerp(positionOnLastMouseUp, tmp, timerToCome / timeToCome);
                gameObject.transform.eulerAngles = Vector3.Lerp(onTableRotation, new Vector3(0, 0, 90), timerToCome / timeToCome);
                positionOnLastDragingToDresserFrame = gameObject.transform.position;
            } else {
                // If the frame that passed timeToCome skipped the first phase's end pose, this
                // snaps to it once; a z that differs from the target shows that the first phase
                // did not finish.
                if(gameObject.transform.eulerAngles != new Vector3(0, 0, 90)) {
                    gameObject.transform.eulerAngles = new Vector3(0, 0, 90);
                }
                if(gameObject.transform.position.z != shuffle.gameObject.transform.position.z - .1f) {
                    tmp.y = shuffle.gameObject.transform.position.y + 3f;
                    gameObject.transform.position = tmp;
                    positionOnLastDragingToDresserFrame = gameObject.transform.position;
                }

                tmp.y = shuffle.gameObject.transform.position.y - 1f;
                gameObject.transform.position = Vector3.Lerp(positionOnLastDragingToDresserFrame, tmp, (timeToCome - (timeToCome * 2 - timerToCome)) / timeToCome);
            }

            // Completion closes the drawer, plays the sound and the thank animation, hides the
            // garment's parts and its touch object, and sets isInDresser.
            if (timerToCome > timeToCome * 2) {
                shuffle.CloseNDisable();
                timerToCome = 0;
                needComeToDresser = false;
                if (AudioPlayer.instance != null && putClotheToDrawer != null) {
                    AudioPlayer.instance.PlayOneShot(putClotheToDrawer, 0, 1);
                }
                if (CharacterAnimationManager.instance != null) {
                    CharacterAnimationManager.instance.MakeThank(0.2f, true);
                }
                toDisableObject.SetActive(false);
                isInDresser = true;
                touchObject.SetActive(false);
            }
        }
    }

    public void MouseDown(Vector3 inputPosition) {
        // Only an ironed garment responds here; the steps mirror OnPickupFromBin but leave isInBin
        // unchanged and request air scale through OnPickupFromTable.
        if (isIroned) {
            needToFollowSmoothly = true;
            if (AudioPlayer.instance != null && takeClotheSound != null) {
                AudioPlayer.instance.PlayOneShot(takeClotheSound, 0, 1);
            }
            isDraggingNow = true;
            OnPickupFromTable();
            positionOnMouseDown = gameObject.transform.position;
            timerToSmoothFollow = 0;
            tmpPosition = Camera.main.ScreenToWorldPoint(inputPosition);
            PositionChange(inputPosition);
        }
    }

    public void MouseDrag(Vector3 inputPosition) {
        if (isIroned) {
            PositionChange(inputPosition);
        }
    }

    /// <summary>
    /// Runs in every state. The destination depends on the world y of the release point: above -0.2
    /// goes to the dresser, otherwise to the table; for example y = 0.5 goes to the drawer and y =
    /// -1 back to the table.
    /// </summary>
    public void MouseUp(Vector3 inputPosition) {
        isDraggingNow = false;
        tmpPosition = Camera.main.ScreenToWorldPoint(inputPosition);
        tmpPosition.z = dresser.transform.position.z;
        if (tmpPosition.y > -0.2f) {
            SetComeToDresser();
           
        } else {
            SetComeToTable();
        }

        // Ending the smooth follow and storing the current position gives MoveItem the start point
        // for the move it now runs.
        needToFollowSmoothly = false;
        positionOnLastMouseUp = gameObject.transform.position;
        timerToSmoothFollow = 0;
    }
}
