/*
 * Holds inspector references to the character's parts, such as face features, limbs, teeth, dyes,
 * the hair morpher and renderers, and publishes the component through a static instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterPlaces : MonoBehaviour
{
    public static CharacterPlaces instance;

	public GameObject mouth;
	public GameObject head;
	public GameObject leftEye;
	public GameObject rightEye;
	public GameObject[] dirtsOnFace;
	public GameObject nose;
	public GameObject[] wetPlaces;
	public GameObject characterCenter;
	public GameObject stomach;
	public GameObject ass;
	public GameObject leftArm;
	public GameObject rightArm;
	public GameObject topNBottom;
	public GameObject bottom;
	public GameObject socks;
	public GameObject boots;
	public CharacterHairMorpher characterHairMorpher;
	public Renderer bodyRenderer;
	public Renderer armRenderer;
	public List<GameObject> teeths;
	public GameObject[] teethForDirt;
	public GameObject[] bodyDyes;

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Reassigning on enable makes the most recently enabled component the instance. OnDestroy
    /// clears it only if it still points here.
    /// </summary>
    void OnEnable()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
