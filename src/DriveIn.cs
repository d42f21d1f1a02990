/*
 * Slides a bath and a cupboard from their start to their end positions once DressStates.driveIn
 * turns true, after a delay and with a one-shot sound. Update latches the trigger in drivenIn, the
 * coroutine sets toDrive after the wait, and Drive moves both objects each frame until both have
 * arrived.
 */
using System.Collections;
using UnityEngine;

public class DriveIn : MonoBehaviour
{
    public AudioClip driveInSound;

    public GameObject bath;
    public Vector3 startBathPosition;
    public Vector3 endBathPosition;

    public GameObject cupboard;
    public Vector3 startCupboardPosition;
    public Vector3 endCupboardPosition;

    public float speed = 0.5f;

    private bool drivenIn;
    private bool toDrive;
    public float appearDelayTime;

    void Start()
    {
        // Only x and y come from the inspector; both ends reuse the objects' scene depth so the
        // move stays in-plane.
        startBathPosition.z = bath.transform.position.z;
        endBathPosition.z = bath.transform.position.z;

        startCupboardPosition.z = cupboard.transform.position.z;
        endCupboardPosition.z = cupboard.transform.position.z;

        bath.gameObject.transform.position = startBathPosition;
        cupboard.gameObject.transform.position = startCupboardPosition;
    }

    void Update()
    {
        // drivenIn makes the drive run once; a later false flag does not reverse it.
        if(DressStates.instance.driveIn && !drivenIn)
        {
            drivenIn = true;
            StartCoroutine(StartDriveIn(appearDelayTime));
        }
        if (toDrive)
        {
            Drive();
        }  
    }

    IEnumerator StartDriveIn(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        toDrive = true;
        if(AudioPlayer.instance != null && driveInSound != null)
        {
            AudioPlayer.instance.PlayOneShot(driveInSound);
        }
    }

    void Drive()
    {
        // MoveTowards steps at most speed units per second and lands exactly on the target, so the
        // equality check below ends the drive. With speed 0.5, a 2-unit slide takes 4 seconds.
        if (bath.transform.position != endBathPosition)
        {
            bath.transform.position = Vector3.MoveTowards(bath.transform.position, endBathPosition, speed * Time.deltaTime);
        }
            

        if (cupboard.transform.position != endCupboardPosition)
        {
            cupboard.transform.position = Vector3.MoveTowards(cupboard.transform.position, endCupboardPosition, speed * Time.deltaTime);
        }
            

        if (bath.transform.position == endBathPosition && cupboard.transform.position == endCupboardPosition)
        {
            toDrive = false;
        }      
    }
}
