using UnityEngine;

/// <summary>
/// UIRoot's ad placeholder; nothing calls it.
/// </summary>
public class BlankAD : MonoBehaviour
{
}
