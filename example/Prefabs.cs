/*
 * Creates, in code, every prefab and asset the scenes use, as plain GameObjects under one holder
 * that is inactive and survives scene loads, so template components never run while their clones
 * do. Every factory helper at the end parents its object to the holder, so Build sets holder
 * before calling any of them. Car sprites and level assets are registered with EngineHost under
 * Resources-style paths such as "Cars/Taxi" and "Levels/Level1". The static fields keep the
 * results so Scenes.Street can hand them to GameMgr and ResMgr.
 */
using UnityEngine;

/// <summary>
/// The project's prefabs and assets: plain objects under an inactive holder kept across loads, so
/// they never wake while their clones do; the levels and car sprites registered for Resources.Load.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Ordered by parkingBonus, from 10 to 60. Scenes.Street takes the first three as the starting
    /// cars.
    /// </summary>
    public static VehicleModel[] cars;
    public static VehicleModel police;
    public static ResMgr.Prefabs res;
    public static ResMgr.Sounds sounds;
    public static VersionInfo version;

    /// <summary>
    /// The parent of every prefab made here. It must be set before any helper is called.
    /// </summary>
    static Transform holder;

    public static void Build()
    {
        var go = new GameObject("Prefabs");
        // Deactivated before any component is added, so no template component wakes.
        go.SetActive(false);
        // Keeps the prefabs alive while scenes load and reload.
        Object.DontDestroyOnLoad(go);
        holder = go.transform;

        // Rarity from spawnWeight = 10000 / bonus against GameMgr's 500, 250 and 200.
        cars = new[]
        {
            Car("Hatchback", 10, 3.8f, 120f),
            Car("Taxi", 12, 4.2f, 130f),
            Car("Sedan", 15, 4.4f, 140f),
            Car("Coupe", 18, 4.2f, 160f),
            Car("Pickup", 22, 5f, 150f),
            Car("Van", 28, 4.8f, 130f),
            Car("Jeep", 35, 4.4f, 160f),
            Car("SportsCar", 42, 4.2f, 220f),
            Car("MuscleCar", 48, 4.6f, 210f),
            Car("Limousine", 60, 5.4f, 180f),
        };
        // Each car gets an empty sprite named after it at "Cars/<name>", for example
        // "Cars/Limousine".
        foreach (VehicleModel car in cars)
        {
            EngineHost.RegisterAsset("Cars/" + car.name, new Sprite { name = car.name });
        }
        // The police model is built like the other cars, but it is not in cars and gets no
        // registered sprite.
        police = Car("Police", 20, 4.6f, 200f);

        ParkingSpot spot = Prefab("ParkingSpot").AddComponent<ParkingSpot>();
        // The two line markers are child objects of the spot.
        spot.parkingLineBack = Scenes.Child("LineBack", spot.transform);
        spot.parkingLineFront = Scenes.Child("LineFront", spot.transform);
        Player player = Prefab("Player").AddComponent<Player>();
        player.cacheable = false;
        PoliceCar policeCar = Prefab("PoliceCar").AddComponent<PoliceCar>();
        policeCar.cacheable = false;
        policeCar.stopDistance = 6f;
        ScoreNumFX score = Fx<ScoreNumFX>("ScoreNumFX", 1f, GameFX.DestroyMethod.Disable);
        score.text = Scenes.Label(score.transform, "text");
        score.txt_Q = Scenes.Label(score.transform, "txt_Q");
        GameFX smoke = Fx<GameFX>("WheelSmokeFX", 2f, GameFX.DestroyMethod.Destroy);
        // This replaces the empty array that Fx sets, so the wheel smoke is the only effect here
        // with a particle system.
        smoke.particleSystems = new[] { smoke.gameObject.AddComponent<ParticleSystem>() };
        SkidTrail trail = Fx<SkidTrail>("SkidTrail", 60f, GameFX.DestroyMethod.Destroy);
        // The trail template gets a fresh, empty Wheel rather than one taken from a car.
        trail.targetWheel = new VehicleModel.Wheel();
        GameFX hardCrash = Fx<GameFX>("HardCrashFX", 3f, GameFX.DestroyMethod.Destroy);
        // Besides its own 3 s lifetime, this effect also carries a DestroyAfterTime set to 2 s.
        hardCrash.gameObject.AddComponent<DestroyAfterTime>().time = 2f;
        // One bundle of templates, which Scenes.Street assigns to ResMgr.prefabs.
        res = new ResMgr.Prefabs
        {
            parkingSpot = spot,
            parkingArrow = Prefab("ParkingArrow").transform,
            player = player,
            policeCar = policeCar,
            comingCar = Prefab("ComingCar").AddComponent<ComingCar>(),
            roadsideVehicle = Prefab("RoadsideVehicle").AddComponent<RoadsideVehicle>(),
            normalCrashFX = Fx<GameFX>("CrashFX", 2f, GameFX.DestroyMethod.Destroy),
            hardCrashFX = hardCrash,
            parkEffect = Fx<GameFX>("ParkFX", 1f, GameFX.DestroyMethod.Disable),
            parkNearMissEffect = Fx<GameFX>("ParkNearMissFX", 1f, GameFX.DestroyMethod.Disable),
            parkPerfectEffect = Fx<GameFX>("ParkPerfectFX", 1f, GameFX.DestroyMethod.Disable),
            scoreNumberEffect = score,
            vehicleSpawnEffect = Fx<GameFX>("SpawnFX", 1f, GameFX.DestroyMethod.Destroy),
            wheelSkidSmoke = smoke,
            skidTrail = trail,
        };
        // The clips are empty but named. Host.Screen's music line prints the playing clip's name,
        // for example bgMusic.
        sounds = new ResMgr.Sounds
        {
            bgMusic = new AudioClip { name = "bgMusic" },
            click = new AudioClip { name = "click" },
            crash = new AudioClip { name = "crash" },
            getCarPrize = new AudioClip { name = "getCarPrize" },
            illegalParking = new AudioClip { name = "illegalParking" },
            missParking = new AudioClip { name = "missParking" },
            park = new AudioClip { name = "park" },
            parkPerfect = new AudioClip { name = "parkPerfect" },
            policeSiren = new AudioClip { name = "policeSiren" },
            skid = new AudioClip { name = "skid" },
            win = new AudioClip { name = "win" },
            lose = new AudioClip { name = "lose" },
        };

        // The secret menu in the options panel reads this object through SecretMenu.versionInfo.
        version = ScriptableObject.CreateInstance<VersionInfo>();
        version.buildCount = "17";
        version.buildDate = "2020-06-01";
        version.buildTime = "12:00";
        version.buildDevice = "example";

        // Runs last, after holder is set, because it also creates prefabs.
        Levels();
    }

    static void Levels()
    {
        // All levels share these three pieces. Roadworks is a straight piece with an obstacle on
        // its left side from -8 to 8.
        RoadPiece straight = Road("Street", RoadType.Straight, 60f, true);
        RoadPiece cross = Road("Crossing", RoadType.Cross, 20f, false);
        RoadPiece roadworks = Road("Roadworks", RoadType.Straight, 60f, true);
        roadworks.obstacleLeft = true;
        roadworks.obstacleStart = -8f;
        roadworks.obstacleEnd = 8f;

        var unlocked = ScriptableObject.CreateInstance<UnlockedIllegalParking>();
        unlocked.name = "UnlockedSkip";
        // One unlock asset, registered once; every level lists it.
        unlocked.unlockedIllegalParkingObjects = new[] { Illegal("Skip", ParkingSpotSize.Large, 40) };
        unlocked.unlockedAt = 3;
        EngineHost.RegisterAsset("Levels/UnlockedSkip", unlocked);
        IllegalParkingSpot[] illegal = { Illegal("Hydrant", ParkingSpotSize.Regular, 100), Illegal("Dumpster", ParkingSpotSize.Regular, 60) };
        IllegalParkingSpot[] fillers = { Illegal("Bush", ParkingSpotSize.ExtraSmall, 100), Illegal("Bench", ParkingSpotSize.Small, 100) };

        // A single light prefab is shared by all five levels.
        GameObject light = Prefab("Light");
        light.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
        light.AddComponent<EnvColor>().ambientColor = new Color(0.6f, 0.6f, 0.7f);

        string[] names = { "Maple Street", "Harbour Road", "Old Town", "Market Square", "Downtown" };
        int[] targets = { 30, 60, 100, 150, 220 };
        // Builds Level1 to Level5. Level i+1 gets customsScore targets[i] and a drivingCount of 6
        // + 2i, so Level1 has 6 and Level5 has 14.
        for (int i = 0; i < names.Length; i++)
        {
            var env = ScriptableObject.CreateInstance<LevelEnv>();
            env.name = "Level" + (i + 1);
            env.levelName = names[i];
            env.customsScore = targets[i];
            env.drivingCount = 6 + 2 * i;
            env.light = light;
            env.ambientColor = new Color(0.5f, 0.5f, 0.6f);
            env.normalRoadPieces = new[] { straight, cross };
            // Level1 has no special road pieces; the later levels can use roadworks.
            env.specialRoadPieces = i == 0 ? new RoadPiece[0] : new[] { roadworks };
            env.defaultIllegalParkingSpots = illegal;
            env.specificIllegalObjects = new IllegalParkingSpot[0];
            env.unlockedIllegalParkingSpots = new[] { unlocked };
            env.spaceFillers = fillers;
            // The guidepost is set only for Level1, and oncoming cars are allowed only from Level2
            // on.
            env.guidepost = i == 0;
            env.comingCarAllowed = i > 0;
            // The first level always offers the revive video after a park.
            env.showAdDrivingCount = i == 0 ? 1 : 3;
            env.gameOverAdChance1 = i == 0 ? 1f : 0.3f;
            // Only Level1 gets a pumpCars list.
            env.pumpCars = i == 0 ? "0,1,2,3,4" : "";
            // Registered as "Levels/Level1" through "Levels/Level5".
            EngineHost.RegisterAsset("Levels/" + env.name, env);
        }
    }

    static GameObject Prefab(string name)
    {
        // Every prefab becomes a child of the inactive holder.
        return Scenes.Child(name, holder);
    }

    static VehicleModel Car(string name, int bonus, float length, float speed)
    {
        GameObject go = Prefab(name);
        VehicleModel model = go.AddComponent<VehicleModel>();
        model.body = go.AddComponent<Rigidbody>();
        // The body is kinematic. The box is 0.9 wide and 0.6 high, centred 0.3 up so its bottom
        // sits at y = 0, and it is as long as the car.
        model.body.isKinematic = true;
        model.boxCollider = go.AddComponent<BoxCollider>();
        model.boxCollider.center = new Vector3(0f, 0.3f, 0f);
        model.boxCollider.size = new Vector3(0.9f, 0.6f, length);
        model.loader = new VehicleModel.AutoLoader { auto = false };
        model.carName = name;
        model.parkingBonus = bonus;
        model.speed = speed;
        model.vehicleLength = length;
        model.wheels = new VehicleModel.Wheel[4];
        for (int i = 0; i < 4; i++)
        {
            Transform wheel = Scenes.Child("Wheel" + i, go.transform).transform;
            // An even i places the wheel on the left at x = -0.4, an odd i on the right. Wheels 0
            // and 1 sit at -0.35 of the length and are rear; wheels 2 and 3 sit at +0.35 and are
            // front. A length of 4 puts them at z = ±1.4.
            wheel.localPosition = new Vector3(i % 2 == 0 ? -0.4f : 0.4f, 0f, (i < 2 ? -0.35f : 0.35f) * length);
            model.wheels[i] = new VehicleModel.Wheel { transform = wheel, type = i < 2 ? VehicleModel.Wheel.Type.Rear : VehicleModel.Wheel.Type.Front };
        }
        return model;
    }

    static T Fx<T>(string name, float lifetime, GameFX.DestroyMethod destroyMethod) where T : GameFX
    {
        T fx = Prefab(name).AddComponent<T>();
        fx.lifetime = lifetime;
        fx.destroyMethod = destroyMethod;
        // Effects start without particle systems; callers that need one replace this array.
        fx.particleSystems = new ParticleSystem[0];
        return fx;
    }

    static RoadPiece Road(string name, RoadType type, float size, bool parking)
    {
        RoadPiece piece = Prefab(name).AddComponent<RoadPiece>();
        piece.loader = new RoadPiece.AutoLoader { auto = false };
        piece.type = type;
        piece.size = size;
        // Parking is allowed on Street and Roadworks but not on Crossing.
        piece.allowParkingSopt = parking;
        return piece;
    }

    static IllegalParkingSpot Illegal(string name, ParkingSpotSize size, int weight)
    {
        IllegalParkingSpot spot = Prefab(name).AddComponent<IllegalParkingSpot>();
        spot.parkingSpotSize = size;
        // Weights differ between objects in the same list, for example Hydrant 100 against
        // Dumpster 60.
        spot.spawnWeight = weight;
        return spot;
    }
}
