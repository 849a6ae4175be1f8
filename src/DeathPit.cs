/*
 * Component whose Start and Update hooks are empty, so it adds no behaviour itself.
 */
using UnityEngine;
public class DeathPit : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
