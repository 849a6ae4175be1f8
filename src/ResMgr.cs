/*
 * Holds inspector-assigned prefab and sound references behind a static instance assigned in Awake.
 * Awake also makes one hidden copy of each of four effect prefabs under this object's transform
 * and exposes those copies through read-only properties. PutInPool hides an object and reparents
 * it under the same transform.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ResMgr : MonoBehaviour
{
    static ResMgr _instance;
    public static ResMgr instance { get { return _instance; } }

    public Prefabs prefabs;
    public Sounds sounds;

    public ScoreNumFX scoreNumberFx { get { return _scoreNumberFx; } }
    public GameFX parkFx { get { return _parkFx; } }
    public GameFX parkNearMissFx { get { return _parkNearMissFx; } }
    public GameFX parkPerfectFx { get { return _parkPerfectFx; } }

    ScoreNumFX _scoreNumberFx;
    GameFX _parkFx;
    GameFX _parkNearMissFx;
    GameFX _parkPerfectFx;

    void Awake()
    {
        _instance = this;

        PoolObjects();
    }

    /// <summary>
    /// Every object made here is parented to this manager's transform, so it shares the manager's
    /// place in the hierarchy.
    /// </summary>
    public T Create<T>(T original) where T : Object
    {
        return Object.Instantiate(original, transform);
    }

    /// <summary>
    /// A prefab left empty in the inspector leaves its property null, so callers get null for that
    /// effect. Each copy starts inactive until a caller enables it.
    /// </summary>
    void PoolObjects()
    {
        if (prefabs.scoreNumberEffect != null)
        {
            _scoreNumberFx = Create(prefabs.scoreNumberEffect);
            _scoreNumberFx.gameObject.SetActive(false);
        }

        if (prefabs.parkEffect != null)
        {
            _parkFx = Create(prefabs.parkEffect);
            _parkFx.gameObject.SetActive(false);
        }

        if (prefabs.parkNearMissEffect != null)
        {
            _parkNearMissFx = Create(prefabs.parkNearMissEffect);
            _parkNearMissFx.gameObject.SetActive(false);
        }

        if (prefabs.parkPerfectEffect != null)
        {
            _parkPerfectFx = Create(prefabs.parkPerfectEffect);
            _parkPerfectFx.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The object is kept rather than destroyed: it is deactivated and moved back under this
    /// manager.
    /// </summary>
    public void PutInPool(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.SetParent(transform);
    }

    /// <summary>
    /// Marked serializable so these grouped references show and save as one block in the inspector.
    /// </summary>
    [Serializable]
    public class Prefabs
    {
        public ParkingSpot parkingSpot;
        public Transform parkingArrow;
        public Player player;
        public PoliceCar policeCar;
        public ComingCar comingCar;
        public RoadsideVehicle roadsideVehicle;

        [Header("Effects")]
        public GameFX normalCrashFX;
        public GameFX hardCrashFX;
        public GameFX parkEffect;
        public GameFX parkNearMissEffect;
        public GameFX parkPerfectEffect;
        public ScoreNumFX scoreNumberEffect;
        public GameFX vehicleSpawnEffect;
        public GameFX wheelSkidSmoke;
        public SkidTrail skidTrail;
    }

    [Serializable]
    public class Sounds
    {
        public AudioClip bgMusic;
        public AudioClip click;
        public AudioClip crash;
        public AudioClip getCarPrize;
        public AudioClip illegalParking;
        public AudioClip missParking;
        public AudioClip park;
        public AudioClip parkPerfect;
        public AudioClip policeSiren;
        public AudioClip skid;
        public AudioClip win;
        public AudioClip lose;
    }
}
