using UnityEngine;

/// <summary>
/// The camera's controller that ResizerOfView refers to; the view resizing is ResizerOfView's own.
/// </summary>
public class CameraController : MonoBehaviour
{
}
