/*
 * Component that only stores an ambient color set in the Inspector.
 */
using UnityEngine;

public class EnvColor : MonoBehaviour {

	public Color ambientColor;
}
