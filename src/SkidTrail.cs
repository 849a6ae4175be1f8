/*
 * Skid mark effect. Start detaches it from its parent, and LateUpdate moves it to follow one wheel
 * on the ground plane while following is true. Update records the owner's z while the owner skids.
 * Once the owner is gone or stops skidding, following ends, and the trail is destroyed after that
 * recorded z falls behind the camera. Wheel.StopEffects can also end following.
 */
using UnityEngine;

public class SkidTrail : GameFX
{
    private float endPoint;
    public VehicleModel owner;
    public VehicleModel.Wheel targetWheel;
    public bool following = true;

    private void LateUpdate()
    {
        if (targetWheel.transform != null && following)
        {
            Vector3 pos = targetWheel.transform.position;
            // Flattens y to 0 so the mark lies on the ground whatever the wheel's height.
            pos.y = 0;
            transform.position = pos;
        }
    }

    private void Start()
    {
        transform.parent = null;
        endPoint = transform.position.z;
    }

    public override void Update()
    {
        base.Update();
        if (owner == null || !owner.skidding)
        {
            following = false;
            if (endPoint < Stc.camera.transform.position.z)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            endPoint = owner.transform.position.z;
        }
    }
}
