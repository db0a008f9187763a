using UnityEngine;

/// <summary>
/// Common base of the game's UI behaviours.
/// </summary>
public class XMGameObject : MonoBehaviour
{
}
