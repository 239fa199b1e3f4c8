using UnityEngine;

/// <summary>
/// The body a dead bot leaves behind.
/// </summary>
public class SkeletonBehavior : MonoBehaviour {
}
