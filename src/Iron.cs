/*
 * The draggable iron: each drag step passes the entryObject position to every listed IroningItem,
 * which flattens its own mesh near that point. While something is being ironed and the iron sits
 * below world y = 0, gas particles and a looping gas sound run. They stop when either condition
 * fails or the iron is released. The loop is shared through AudioPlayer's sfxLoopingPlayer, so it
 * is only stopped when that player currently holds this iron's clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class Iron : Returnable2DObject, TouchableInterface
{
    public AudioClip gassSound;
    public List<IroningItem> ironingItems = new List<IroningItem>();
    public GameObject entryObject;
    public ParticleSystem gassParticles;

    public override void Start ()
    {
        base.Start();
        // Starting the system with emission off keeps it running but silent, so later ironing only
        // has to toggle enableEmission.
        gassParticles.Play();
        gassParticles.enableEmission = false;
    }

    public override void MouseDown(Vector3 inputPosition)
    {
        base.MouseDown(inputPosition);
    }

    public override void MouseDrag(Vector3 inputPosition)
    {
        base.MouseDrag(inputPosition);
        DoIroning();
    }

    void DoIroning()
    {
	    bool ironSomething = false;
	    foreach (IroningItem item in ironingItems)
        {
            if (item != null)
            {
                item.IronItem(entryObject.transform.position);
	            // Items lying in the bin or the dresser still receive the position but do not
	            // count towards steam.
	            if ( !item.dressMover.isInBin && !item.dressMover.isInDresser)
	            {
		            ironSomething = true;
	            }
            }
        }

	    // Both conditions must hold each frame; lifting the iron above y = 0 mid-drag stops the
	    // steam and the sound at once.
	    if (gameObject.transform.position.y < 0 && ironSomething)
	    {
		    if (!gassParticles.enableEmission)
		    {
			    gassParticles.enableEmission = true;
		    }
	        if ( AudioPlayer.instance != null && gassSound != null )
		        if (AudioPlayer.instance.sfxLoopingPlayer.clip != gassSound)
		        {
			        AudioPlayer.instance.PlaySfxLoop ( gassSound );
			        AudioPlayer.instance.sfxLoopingPlayer.loop = true;
		        }
	    }
	    else
	    {
		    if (gassParticles.enableEmission)
		    {
			    gassParticles.enableEmission = false;
		    }

		    if (AudioPlayer.instance != null && gassSound != null)
			    if (AudioPlayer.instance.sfxLoopingPlayer.clip == gassSound)
			    {
				    AudioPlayer.instance.StopPlayingSfxLoop();
				    AudioPlayer.instance.sfxLoopingPlayer.loop = false;
			    }
	    }
    }

    public override void MouseUp(Vector3 inputPosition)
    {
        base.MouseUp(inputPosition);
        if (gassParticles.enableEmission)
        {
            gassParticles.enableEmission = false;
        }
	    if (AudioPlayer.instance != null && gassSound != null)
		    if (AudioPlayer.instance.sfxLoopingPlayer.clip == gassSound)
		    {
			    AudioPlayer.instance.StopPlayingSfxLoop();
			    AudioPlayer.instance.sfxLoopingPlayer.loop = false;
		    }
    }
}
