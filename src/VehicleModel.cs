/*
 * Visual and physics part of a car. Vehicle.SetModel creates it under a Vehicle and sets owner to
 * point back. It holds the rigidbody, collider, and wheels whose skid effects can be stopped. Its
 * parkingBonus is the basis for spawn weight, rarity and bonus growth with owned count. Because it
 * runs in edit mode, Awake enables the collider and loads the optional prefab only in play mode. A
 * collision with another model at relative speed above 0.5 plays a crash sound and crashes the
 * other model's owner.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class VehicleModel : MonoBehaviour
{
    [Serializable]
    public class Wheel
    {
        public enum Type
        {
            Rear,
            Front
        }

        public SkidTrail skidTrail;
        public GameFX skidSmoke;
        public Transform transform;
        public Type type;

        /// <summary>
        /// Stops the smoke particles and detaches the skid trail from the wheel; the trail then
        /// destroys itself once behind the camera.
        /// </summary>
        public void StopEffects()
        {
            if (skidSmoke != null)
            {
                foreach (ParticleSystem particleSystem in skidSmoke.particleSystems)
                {
                    particleSystem.Stop();
                }
            }
            
            if (skidTrail != null)
            {
                skidTrail.following = false;
            }
        }
    }
    
    [Serializable]
    public class AutoLoader
    {
        public Transform prefab;
        public Transform parent;
        public bool auto = true;

        public Vector3 position = Vector3.zero;
        public Vector3 rotation = Vector3.zero;
        public Vector3 scale = Vector3.one;

        public Transform Load()
        {
            return prefab != null ? Load(prefab) : null;
        }

        private Transform Load(Transform prefab)
        {
            Transform targetTran = Instantiate(prefab);
            targetTran.SetParent(parent);
            targetTran.localScale = scale;
            targetTran.localPosition = position;
            targetTran.localEulerAngles = rotation;

            return targetTran;
        }
    }
    
    public AutoLoader loader;
    public Animator anim;
    public Rigidbody body;
    public BoxCollider boxCollider;
    public string carName;
    public int parkingBonus = 10;
    public float speed = 4f;
    public Wheel[] wheels;
    public float vehicleLength = 1.346f;
    [HideInInspector] public Vehicle owner;
    [HideInInspector] public bool skidding;
    [HideInInspector] public int carsOwned = 1;

    public int spawnWeight
    {
        // Inverse of the bonus: bonus 10 gives 1000 and bonus 50 gives 200, truncated to int.
        get { return (int)(10000f / parkingBonus); }
    }

    public CarRarity rarity
    {
        get
        {
            // Checked from most to least common. Weight above the rare threshold is Common, above
            // the epic threshold Rare, above the legendary threshold Epic, otherwise Legendary. A
            // lower weight (higher bonus) means a rarer car.
            if (spawnWeight > MonoSingleton<GameMgr>.instance.rareCarSpawnWeight)
            {
                return CarRarity.Common;
            }
            if (spawnWeight > MonoSingleton<GameMgr>.instance.epicCarSpawnWeight)
            {
                return CarRarity.Rare;
            }
            return spawnWeight > MonoSingleton<GameMgr>.instance.legendaryCarSpawnWeight ? CarRarity.Epic : CarRarity.Legendary;
        }
    }

    private void Awake()
    {
        if (Application.isPlaying)
        {
            boxCollider.enabled = true;
            if (loader.auto)
            {
                loader.Load();
            }
        }
    }

    public Vector3 GetCenter()
    {
        if (boxCollider != null)
        {
            // Rotates the collider's local centre into world space before offsetting the position.
            return transform.position + transform.rotation * boxCollider.center;
        }
        return transform.position;
    }

    public int GetParkingBonus(int owned = -1)
    {
        // -1 means "use carsOwned". For example, bonus 10 with 2 owned gives 13.
        return DataMgr.GetParkingBonus(parkingBonus, (owned != -1) ? owned : carsOwned);
    }

    public int GetParkingBonusIncrease()
    {
        // Gain from owning one more car. For example, bonus 10 with 1 owned gives 13 - 10 = 3.
        return DataMgr.GetParkingBonus(parkingBonus, carsOwned + 1) - DataMgr.GetParkingBonus(parkingBonus, carsOwned);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.relativeVelocity.magnitude > 0.5f)
        {
            
            VehicleModel otherModel = collision.collider.GetComponent<VehicleModel>();
            if (otherModel != null)
            {
                Audio.PlayClipAt(ResMgr.instance.sounds.crash, transform.position, 1f, 1f, true);
                // Crashes only the other car's owner; this model's own crash comes from the other
                // model's OnCollisionEnter.
                if(otherModel.owner.state != Vehicle.State.Crashed)
                    otherModel.owner.Crash(this);
            }
        }
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green; 
        // Sets the gizmo matrix so the drawn box follows the model's position, rotation and scale.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.DrawCube(Vector3.zero, new Vector3(0.5f, 0.1f, vehicleLength));
    }
}
