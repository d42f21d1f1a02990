/*
 * Exposes an Animator field set in the inspector; its Start method is empty.
 */
using UnityEngine;

public class DynamicMechanimLoader : MonoBehaviour
{
    public Animator animator;
    void Start()
    {

    }
}
