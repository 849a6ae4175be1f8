/// <summary>
/// Vehicle that kills itself right after creation if SceneMgr says its position cannot hold a car
/// on the road.
/// </summary>
public class RoadsideVehicle : Vehicle
{
    public override void Create(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
    {
        base.Create(position, rotation);

        if (!MonoSingleton<SceneMgr>.instance.CanExistOnRoad(transform))
        {
            Kill();
        }
    }
}
