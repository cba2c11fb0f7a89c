using UnityEngine;

/// <summary>
/// Marks a collider that bullets bounce off.
/// </summary>
public class BulletCollider : MonoBehaviour
{
}
