using UnityEngine;

/// <summary>
/// An object whose drawing order follows the lowest point of its picture: the lower it stands, the
/// nearer it is drawn.
/// </summary>
public interface SortingOrderLowestPos
{
	Vector3 LowestPosition { get; }
}
