using UnityEngine;

/// <summary>
/// Comes after a lost round: drives down the street (-z) towards the player and stops a few units
/// in front of the player's car. Not pooled; the next scene load removes it.
/// </summary>
public class PoliceCar : Vehicle
{
    public float stopDistance = 4f;

    public override void Awake()
    {
        // GameMgr reads Stc.policeCar on the line after Instantiate.
        Stc.policeCar = this;
        SetModel(MonoSingleton<GameMgr>.instance.policeCar);
    }

    private void Update()
    {
        if (state != State.Driving)
        {
            return;
        }

        Vector3 pos = transform.position;
        pos.z -= speed * Time.deltaTime;
        float stop = Stc.player.transform.position.z + stopDistance;
        if (pos.z <= stop)
        {
            pos.z = stop;
            speed = 0f;
            state = State.Parked;
        }
        transform.position = pos;
    }
}
