/*
 * Builds and streams an endless road with parking spots along both sides for the current level.
 * ReStart loads the level's environment and light, destroys earlier objects, fills object pools,
 * lays the first road pieces and roadside slots. Each LateUpdate extends the road and each side by
 * one item once the camera comes within 100 units of its end. Roadside slots become real spots,
 * illegal spots or parked vehicles by random rolls, are shifted past obstacles on road pieces, and
 * leave gaps filled by fillers. Other code asks for the nearest free spot, claims a spot on
 * parking, and tests road obstacles.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 地图管理类
/// </summary>
public class SceneMgr : MonoSingleton<SceneMgr>
{
    private int curLevel;
    private LevelEnv _curEnv;
    /// <summary>
    /// Reloads only when the saved level differs from the cached number, which starts at 0; level 3
    /// loads "Levels/Level3" from Resources.
    /// </summary>
    public LevelEnv curEnv
    {
        get
        {
            if (DataMgr.data.curLevel != curLevel)
            {
                curLevel = DataMgr.data.curLevel;
                _curEnv = Resources.Load<LevelEnv>(string.Format("Levels/Level{0}", curLevel));
            }

            return _curEnv;
        }
    }

    private GameObject sceneLight;

    [HideInInspector]
    public float lastLSidePos = 4, lastRSidePos = 4;
    /// <summary>
    /// Chance that an allowed spot is real; it grows by realSpotChanceIncrease each time an illegal
    /// spot is chosen instead and resets when a real spot spawns.
    /// </summary>
    private float spawnParkingSpotChance;

    private float smallestFiller = 10f;
    /// <summary>
    /// Z of the last real spot, used to keep real spots a minimum distance apart.
    /// </summary>
    private float lastParkingSpotPos;

    private RoadPiece lastRoadPiece;

    /// <summary>
    /// Number of copies made of each normal and special road prefab.
    /// </summary>
    public int roadsPoolLen = 5;

    //list of pooled items
    [HideInInspector]
    public List<GameObj> objsPool = new List<GameObj>();
    [HideInInspector]
    public List<RoadPiece> roadsPool = new List<RoadPiece>();
    private List<IllegalParkingSpot> illegalParkingSpotPool = new List<IllegalParkingSpot>();
    private List<ParkingSpot> parkingSpotPool = new List<ParkingSpot>();
    private List<RoadsideVehicle> roadsideVehiclePool = new List<RoadsideVehicle>();

    private List<IllegalParkingSpot> spaceFillersPool = new List<IllegalParkingSpot>();
    /// <summary>
    /// Straight pieces left to lay before the next cross piece.
    /// </summary>
    private int roadPieceCount = 3;


    //list of spawned items
    [HideInInspector]
    public List<RoadPiece> activeRoadPieces = new List<RoadPiece>();
    [HideInInspector]
    public List<ParkingSpot> activeParkingSpots = new List<ParkingSpot>();
    [HideInInspector]
    public List<Vehicle> vehicles = new List<Vehicle>();

    private List<IllegalParkingSpot> illegalParkingSpots = new List<IllegalParkingSpot>();

    private void Start()
    {
        ReStart();
    }

    /// <summary>
    /// The previous light is destroyed before the new one is made, so only one level light exists.
    /// Ambient colour comes from the light's EnvColor when it has one, else from the environment.
    /// </summary>
    public void ReStart()
    {
        if (sceneLight != null)
            Destroy(sceneLight);

        if (curEnv.light != null)
        {
            sceneLight = Instantiate(curEnv.light, curEnv.light.transform.position, curEnv.light.transform.rotation);
            EnvColor ec = sceneLight.GetComponent<EnvColor>();
            if (ec != null)
            {
                RenderSettings.ambientLight = ec.ambientColor;
            }
            else
            {
                RenderSettings.ambientLight = curEnv.ambientColor;
            }
        }

        // Pools must be refilled before ReCreateScene, which takes every piece it lays from them.
        ReCreateObjs();
        ReCreateScene();
    }

    private void ReCreateObjs()
    {
        DestroyObjs(activeRoadPieces);
        DestroyObjs(activeParkingSpots);
        DestroyObjs(vehicles);
        illegalParkingSpots.Clear();

        ClearPool();
        InitObjsPool();
    }

    /// <summary>
    /// Pool sizes: roadsPoolLen copies of every road prefab, 50 parking spots, 5 vehicles per car
    /// model, and 10 copies of each illegal prefab and each filler. An object counts as free while
    /// its GameObject is inactive.
    /// </summary>
    private void InitObjsPool()
    {
        if (curEnv == null) return;

        for (int j = 0; j < roadsPoolLen; j++)
        {
            foreach (var road in curEnv.normalRoadPieces)
            {
                var roadClone = ResMgr.instance.Create<RoadPiece>(road);
                roadsPool.Add(roadClone);
            }

            foreach (var road in curEnv.specialRoadPieces)
            {
                var roadClone = ResMgr.instance.Create<RoadPiece>(road);
                roadsPool.Add(roadClone);
            }
        }

        for (int i = 0; i < 50; i++)
        {
            //create parking space
            var spot = ResMgr.instance.Create<ParkingSpot>(ResMgr.instance.prefabs.parkingSpot);
            parkingSpotPool.Add(spot);
        }

        for (int j = 0; j < 5; j++)
        {
            foreach (var model in MonoSingleton<GameMgr>.instance.cars)
            {
                var car = ResMgr.instance.Create<RoadsideVehicle>(ResMgr.instance.prefabs.roadsideVehicle);
                car.SetModel(model);
                roadsideVehiclePool.Add(car);
            }
        }

        illegalParkingSpots = GetIllegalParkingSpots();

        foreach (var spot in illegalParkingSpots)
        {
            for (int j = 0; j < 10; j++)
            {
                var spawn = ResMgr.instance.Create<IllegalParkingSpot>(spot);
                illegalParkingSpotPool.Add(spawn);
            }
        }

        foreach (var filler in curEnv.spaceFillers)
        {
            for (int j = 0; j < 10; j++)
            {
                var spawn = ResMgr.instance.Create<IllegalParkingSpot>(filler);
                spaceFillersPool.Add(spawn);
            }
        }

        // Init then Kill leaves each entry initialised but inactive, so it is available for
        // spawning.
        foreach (var obj in objsPool)
        {
            obj.Init();
            obj.Kill();
        }
    }

    /// <summary>
    /// Default spots, plus each unlock group whose unlockedAt is at most the current level, plus
    /// level-specific objects; at level 4 a group unlocked at 3 is included and one at 5 is not.
    /// Duplicates stay, each getting its own 10 copies.
    /// </summary>
    private List<IllegalParkingSpot> GetIllegalParkingSpots()
    {
        var illegalParkingSpots = new List<IllegalParkingSpot>(curEnv.defaultIllegalParkingSpots);

        foreach (var roadPiece in curEnv.unlockedIllegalParkingSpots)
        {
            if (DataMgr.data.curLevel >= roadPiece.unlockedAt)
            {
                illegalParkingSpots.AddRange(roadPiece.unlockedIllegalParkingObjects);
            }
        }
        illegalParkingSpots.AddRange(curEnv.specificIllegalObjects);

        return illegalParkingSpots;
    }

    private void ReCreateScene()
    {
        // Starts both sides at minus half a spot size, e.g. -3 for a size of 6.
        lastRSidePos = lastLSidePos = DataMgr.parkingSpotSize / 2 - DataMgr.parkingSpotSize;
        roadPieceCount = curEnv.roadPieceCount;
        spawnParkingSpotChance = curEnv.realSpotStartingChance;

        lastRoadPiece = null;
        float lastPos = 0f;
        // The first piece stays at the origin; each later one sits at the previous z plus half of
        // both lengths so edges meet, e.g. lengths 20 and 30 put the second at 25.
        for (int i = 0; i < 4; i++)
        {
            lastPos = (lastRoadPiece != null) ? lastRoadPiece.transform.position.z : 0;
            var newpiece = SpawnRoadPiece(Vector3.zero);
            if (lastRoadPiece != null)
            {
                var pos = Vector3.forward * (lastPos + (newpiece.size + lastRoadPiece.size) / 2);
                newpiece.transform.position = pos;
            }

            lastRoadPiece = newpiece;
        }

        // Takes the shortest filler of this level; with none, FillSpace places nothing.
        smallestFiller = Mathf.Infinity;
        foreach (var spacefiller in spaceFillersPool)
        {
            if (spacefiller.GetSize() < smallestFiller)
                smallestFiller = spacefiller.GetSize();
        }

        // Runs 23 times, laying 23 slots per side.
        for (int i = 1; i < 24; i++)
        {
            SpawnRoadSidePiece(ParkDirection.Left, true);
            SpawnRoadSidePiece(ParkDirection.Right, true);
        }
    }

    private void LateUpdate()
    {
        float camPos = Stc.camera.transform.position.z;
        float lastPos = (lastRoadPiece != null) ? lastRoadPiece.transform.position.z : 0;
        // Keeps the road at least 100 units ahead of the camera, laying at most one piece per
        // frame.
        if ((Mathf.Floor(camPos) + 100) > lastPos)
        {
            var newpiece = SpawnRoadPiece(Vector3.zero);
            // Assumes lastRoadPiece is set, which ReCreateScene does by laying four pieces first.
            // With every piece of the type in use, none is laid until one is freed.
            if (newpiece != null)
            {
                var pos = Vector3.forward * (lastPos + (newpiece.size + lastRoadPiece.size) / 2);
                newpiece.transform.position = pos;

                lastRoadPiece = newpiece;
            }
        }

        // Each side is extended by one slot per frame while its end is within 100 units.
        if ((camPos + 100) > lastLSidePos)
        {

            SpawnRoadSidePiece(ParkDirection.Left, true);
        }

        if ((camPos + 100) > lastRSidePos)
        {

            SpawnRoadSidePiece(ParkDirection.Right, true);
        }

        // Entries are skipped while inactive, so only spawned objects get OnUpdate.
        foreach (var parkingSpot in objsPool)
        {
            if (parkingSpot != null && parkingSpot.gameObject.activeSelf)
                parkingSpot.OnUpdate();
        }
    }

    /// <summary>
    /// With a count of 3 the order is straight, straight, straight, cross, then repeats. The
    /// counter changes even when no piece is free. Pieces are created at the origin; callers move
    /// them afterwards.
    /// </summary>
    private RoadPiece SpawnRoadPiece(Vector3 pos)
    {
        RoadPiece pieceToSpawn = null;
        if (roadPieceCount > 0)
        {
            pieceToSpawn = GetRandomRoadPiece(RoadType.Straight, pos);
            roadPieceCount--;
        }
        else
        {
            pieceToSpawn = GetRandomRoadPiece(RoadType.Cross, pos);
            roadPieceCount = curEnv.roadPieceCount;
        }

        if (pieceToSpawn != null)
        {
            pieceToSpawn.Create(pos, Quaternion.identity);
        }
        return pieceToSpawn;
    }

    private RoadPiece GetRandomRoadPiece(RoadType type, Vector3 position)
    {
        List<RoadPiece> pool = new List<RoadPiece>();

        foreach (var roadPiece in roadsPool)
        {
            if (roadPiece.type == type)
            {
                pool.Add(roadPiece);
            }
        }

        // Passes activate false because SpawnRoadPiece calls Create itself with a rotation.
        return GetPooledObject(pool.Cast<GameObj>().ToList(), true, position, false) as RoadPiece;
    }

    private void SpawnRoadSidePiece(ParkDirection dir, bool canSpawnParkingSpot)
    {
        // Left slots sit at x = -roadWidth, right at +roadWidth, at that side's next z.
        float direction = (dir == ParkDirection.Left) ? -1 : 1;
        Vector3 pos = new Vector3(DataMgr.roadWidth * direction, 0, (dir == ParkDirection.Left) ? lastLSidePos : lastRSidePos);

        // During the tutorial in game, any real-spot roll is forced to a real spot.
        bool spawnsParkingSpotAtFirst = (!DataMgr.data.tutorialComplete && GameMgr.gameState == GameState.InGame);

        // Every call here passes true, so the tutorial check below matters only for callers
        // passing false.
        canSpawnParkingSpot = canSpawnParkingSpot || !(GameMgr.gameState == GameState.InGame);
        if (!canSpawnParkingSpot)
        {
            canSpawnParkingSpot = !DataMgr.data.tutorialComplete && pos.z > curEnv.firstParkingSpotDist;
        }

        if (canSpawnParkingSpot)
        {
            // Real spots must lie more than 40 units past the last one during the tutorial,
            // otherwise parkingSpotDist.
            canSpawnParkingSpot = pos.z - lastParkingSpotPos > ((!DataMgr.data.tutorialComplete) ? 40 : curEnv.parkingSpotDist);
        }

        // An allowed slot tries for a spot with a 30% roll; failing that, the slot is illegal with
        // IllegalParkingSpotChance or otherwise holds a parked vehicle.
        if (canSpawnParkingSpot && Random.value > 0.7f)    //parking spot
        {
            bool spawnRealSpot = spawnsParkingSpotAtFirst || (Random.value < spawnParkingSpotChance);
            if (spawnRealSpot)
            {
                var ps = SpawnParkingSpot(pos, dir);
                if ((spawnsParkingSpotAtFirst || (curEnv.guidepost && GameMgr.gameState == GameState.InGame)))
                {
                    if (ps != null && ps.gameObject.activeSelf)
                    {
                        ps.parkingArrow = Instantiate(ResMgr.instance.prefabs.parkingArrow, ps.transform);
                        // On the left side x is negative, so mod is -1: the arrow moves to local
                        // (2, 0, -4) and its x scale is mirrored.
                        float mod = Mathf.Sign(ps.transform.position.x);

                        ps.parkingArrow.transform.localPosition = new Vector3(-2 * mod, 0, -4);
                        var scale = ps.parkingArrow.transform.localScale;
                        ps.parkingArrow.localScale = new Vector3(mod * scale.x, scale.y, scale.z);
                    }
                }
            }
            else
            {
                // With a start of 0.2 and an increase of 0.1, two illegal picks raise the chance
                // to 0.4.
                spawnParkingSpotChance += curEnv.realSpotChanceIncrease;
                SpawnIllegalParkingSpot(pos, dir);
            }
        }
        else if (Random.value < curEnv.IllegalParkingSpotChance)
        {
            SpawnIllegalParkingSpot(pos, dir);
        }
        else
        {
            SpawnVehicleParkingSpot(pos, dir);
        }
    }

    private ParkingSpot SpawnParkingSpot(Vector3 pos, ParkDirection dir)
    {
        spawnParkingSpotChance = curEnv.realSpotStartingChance;
        var vModel = MonoSingleton<GameMgr>.instance.GetNextCar(DataMgr.data.cars, true);

        // Uses the length of the next car model to decide whether the slot overlaps a road
        // obstacle.
        pos = AdjustPosForObstacle(pos, vModel.vehicleLength, dir);

        var realSpot = GetParkingSpot(pos);
        // Returns before the side position advances, so the next call retries at the same z.
        if (realSpot == null) return null;
        realSpot.type = ParkingSpot.Type.Normal;
        realSpot.parked = false;
        realSpot.name += vModel.carName;

        lastParkingSpotPos = pos.z;
        switch (dir)
        {
            case ParkDirection.Left:
                // A real spot always uses one parking-spot length of its side.
                lastLSidePos = pos.z + DataMgr.parkingSpotSize;
                break;

            case ParkDirection.Right:
                lastRSidePos = pos.z + DataMgr.parkingSpotSize;
                break;
        }
        return realSpot;
    }

    private ParkingSpot SpawnIllegalParkingSpot(Vector3 pos, ParkDirection dir)
    {
        // A weighted pick among inactive obstacles; null when all are in use.
        var spot = GetNextObstacle(illegalParkingSpotPool.ToArray());
        if (spot == null) return null;
        Quaternion rot = Quaternion.identity;

        var euler = spot.transform.eulerAngles;
        switch (dir)
        {
            case ParkDirection.Left:
                {
                    // The side end advances by the obstacle's size from the position before
                    // obstacle adjustment.
                    lastLSidePos = pos.z + spot.GetSize();
                    if (spot.rotate)
                    {
                        euler.z = 180;
                        rot = Quaternion.Euler(euler);
                    }
                }
                break;

            case ParkDirection.Right:
                {
                    lastRSidePos = pos.z + spot.GetSize();
                    if (spot.rotate)
                    {
                        rot = Quaternion.Euler(euler);
                    }
                }
                break;
        }


        pos = AdjustPosForObstacle(pos, spot.GetSize(), dir);
        // Obstacles longer than a spot are pushed forward by half the extra length so their back
        // edge lines up with the slot; size 10 with spot size 6 shifts by 2.
        spot.Create((pos + new Vector3(0, 0, Mathf.Max(0, (spot.GetSize() - DataMgr.parkingSpotSize) / 2))), rot);

        var illegalSpot = GetParkingSpot(pos);
        if (illegalSpot == null) return null;
        illegalSpot.parked = false;
        illegalSpot.name = "ParkingSpot" + spot.name;

        // Parking lines are shown only when the obstacle matches a spot's length.
        if (spot.GetSize() != DataMgr.parkingSpotSize)
        {
            illegalSpot.parkingLineFront.SetActive(false);
            illegalSpot.parkingLineBack.SetActive(false);
        }

        illegalSpot.type = ParkingSpot.Type.Illegal;

        return illegalSpot;
    }

    /// <summary>
    /// Example: inactive weights 1 and 3 give a total of 4; selection 0 picks the first, 1 to 3 the
    /// second. Active entries add no weight, so the check after them repeats a failed test and
    /// never picks them.
    /// </summary>
    private IllegalParkingSpot GetNextObstacle(IllegalParkingSpot[] spots)
    {
        int totalSpawnWeights = 0;

        foreach (var spot in spots)
        {
            if (!spot.gameObject.activeSelf)
                totalSpawnWeights += spot.spawnWeight;
        }

        int currentWeight = 0;

        int selection = Random.Range(0, totalSpawnWeights);

        foreach (var spot in spots)
        {
            if (!spot.gameObject.activeSelf)
            {
                currentWeight += spot.spawnWeight;
            }
            if (selection < currentWeight)
            {
                return spot;
            }
        }
        // With every obstacle active the total is 0, Range(0, 0) returns 0, and no selection can
        // be below the weight, so null comes back.
        return null;
    }

    private RoadsideVehicle SpawnVehicleParkingSpot(Vector3 pos, ParkDirection dir)
    {
        // Vehicles are tested for obstacles with a length of 3.
        pos = AdjustPosForObstacle(pos, 3, dir);

        var vehicle = GetRandomVehicle(pos);
        if (vehicle == null)
        {
            return null;
        }

        var vt = vehicle.transform;
        if (dir == ParkDirection.Right)
        {
            vt.rotation = Quaternion.identity;
        }
        else
        {
            vt.rotation = Quaternion.Euler(0, 180, 0);
        }
        // Adds a random yaw of up to 4 degrees either way, so parked cars do not look perfectly
        // aligned.
        vt.rotation *= Quaternion.Euler(0, Random.Range(-4f, 4), 0);

        // The spot under the car is marked illegal and parked, so GetClosestParkingSpot never
        // offers it.
        var parkingSpot = GetParkingSpot(pos);
        if (parkingSpot != null)
        {
            parkingSpot.type = ParkingSpot.Type.Illegal;
            parkingSpot.parked = true;
        }

        // The side advances from the vehicle's position by one spot length.
        switch (dir)
        {
            case ParkDirection.Left:
                lastLSidePos = vehicle.transform.position.z + DataMgr.parkingSpotSize;
                break;
            case ParkDirection.Right:
                lastRSidePos = vehicle.transform.position.z + DataMgr.parkingSpotSize;
                break;
        }

        return vehicle;
    }

    private RoadsideVehicle GetRandomVehicle(Vector3 position)
    {
        RoadsideVehicle vehicleToSpawn = null;

        var availableCars = new List<RoadsideVehicle>();

        foreach (var vehicle in roadsideVehiclePool)
        {
            if (vehicle != null && !vehicle.gameObject.activeSelf)
            {
                availableCars.Add(vehicle);
            }
        }

        if (availableCars.Count <= 0) return null;

        vehicleToSpawn = availableCars[Random.Range(0, availableCars.Count)];

        if (vehicleToSpawn != null)
        {
            vehicleToSpawn.Create(position, Quaternion.identity);
        }
        return vehicleToSpawn;
    }

    private ParkingSpot GetParkingSpot(Vector3 position)
    {
        // Not random: always the first inactive spot in pool order; null when all are in use.
        return GetPooledObject(parkingSpotPool.Cast<GameObj>().ToList(), false, position) as ParkingSpot;
    }

    /// <summary>
    /// Free items are the inactive ones; the first is taken unless random is set. The item is moved
    /// to the position and activated only when activate is true.
    /// </summary>
    private GameObj GetPooledObject(List<GameObj> pool, bool random, Vector3 position, bool activate = true)
    {
        if (pool == null || pool.Count == 0) return null;
        GameObj itemToSpawn = null;

        List<GameObj> availableItems = new List<GameObj>();

        foreach (var item in pool)
        {
            if (item != null && !item.gameObject.activeSelf)
            {
                availableItems.Add(item);
            }
        }

        if (availableItems.Count <= 0) return null;

        itemToSpawn = availableItems[random ? Random.Range(0, availableItems.Count) : 0];

        if (itemToSpawn != null)
        {
            itemToSpawn.transform.position = position;
            if (activate)
                itemToSpawn.Create();
        }
        return itemToSpawn;
    }

    /// <summary>
    /// Example: pos.z 50 and an obstacle spanning 55 to 65 fill 50 to 55 with fillers and return z
    /// 65. A position already inside or past the obstacle start gets no fill and is only raised to
    /// the obstacle end.
    /// </summary>
    private Vector3 AdjustPosForObstacle(Vector3 pos, float size, ParkDirection dir)
    {
        var obstacle = TestObstacle(pos, new Vector3(1, 1, size));

        if (obstacle != null)
        {
            if (pos.z < obstacle.transform.position.z + obstacle.obstacleStart)
            {
                FillSpace(pos, obstacle.transform.position + new Vector3(0, 0, obstacle.obstacleStart), dir);
            }

            pos.z = Mathf.Max(pos.z, (obstacle.transform.position.z + obstacle.obstacleEnd));
        }
        return pos;
    }

    /// <summary>
    /// A piece matches when the range pos.z ± scale.z overlaps its obstacle span and the obstacle
    /// lies on the position's side; the first match is returned.
    /// </summary>
    private RoadPiece TestObstacle(Vector3 pos, Vector3 scale)
    {
        foreach (var roadpiece in activeRoadPieces)
        {
            if (pos.z + scale.z > (roadpiece.transform.position.z + roadpiece.obstacleStart))
            {
                if (pos.z - scale.z < (roadpiece.transform.position.z + roadpiece.obstacleEnd))
                {
                    // The sign of the piece's x scale flips which side counts as left, so mirrored
                    // pieces block the opposite side.
                    if (!(roadpiece.obstacleLeft && (pos.x * Mathf.Sign(roadpiece.transform.localScale.x) < 0)))
                        if (!(roadpiece.obstacleRight && (pos.x * Mathf.Sign(roadpiece.transform.localScale.x) > 0)))
                            continue;
                    return roadpiece;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Each pass walks the filler pool in order and places every filler shorter than the remaining
    /// gap end to end. With gap 25 and fillers of 10, two are placed and the remaining 5 is too
    /// small to continue.
    /// </summary>
    private void FillSpace(Vector3 start, Vector3 end, ParkDirection dir)
    {
        float size = end.z - start.z;
        Vector3 pos = start;

        while (size > smallestFiller)
        {
            foreach (var spacefiller in spaceFillersPool)
            {
                if (spacefiller.GetSize() < size)
                {
                    pos = pos + new Vector3(0, 0, spacefiller.GetSize() / 2);
                    spacefiller.Create(pos, Quaternion.identity);
                    pos = pos + new Vector3(0, 0, spacefiller.GetSize() / 2);
                    size -= spacefiller.GetSize();
                    // Rotation is applied after Create; left-side fillers face backwards.
                    spacefiller.transform.rotation = (dir == ParkDirection.Left) ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// Only normal, unparked spots strictly ahead in z count; the nearest by straight-line distance
    /// wins, or null when none qualify.
    /// </summary>
    public ParkingSpot GetClosestParkingSpot(Vector3 pos)
    {
        ParkingSpot closestParkingSpot = null;
        float minDist = Mathf.Infinity;
        float dist = 0;
        foreach (var parkingSpot in activeParkingSpots)
        {
            if (parkingSpot.parked || parkingSpot.type != ParkingSpot.Type.Normal)
                continue;

            dist = Vector3.Distance(parkingSpot.transform.position, pos);
            if (dist < minDist)
            {
                if (parkingSpot.transform.position.z > pos.z)
                {
                    closestParkingSpot = parkingSpot;
                    minDist = dist;
                }
            }
        }
        return closestParkingSpot;
    }

    /// <summary>
    /// Claims the first normal spot within 5 units whose z offset, less a 0.5 tolerance, is within
    /// half the slack between spot and car. With spot size 6 and car size 4, offsets up to 1.5
    /// pass.
    /// </summary>
    public bool ValidateParkingSpot(Vector3 pos, float size)
    {
        Vector3 spotPos;
        foreach (var parkingSpot in activeParkingSpots)
        {
            if (parkingSpot == null || parkingSpot.type != ParkingSpot.Type.Normal)
                continue;

            spotPos = parkingSpot.transform.position;
            if (Vector3.Distance(spotPos, pos) < 5)
            {
                // The queried position must be more than 1.5 units from the road centre.
                if (Mathf.Abs(pos.x) > 1.5f)
                {
                    if (Mathf.Abs(spotPos.z - pos.z) - 0.5f > ((DataMgr.parkingSpotSize - size) / 2))    //make sure they're near each other
                        continue;

                    // Marking it parked removes it from later GetClosestParkingSpot results.
                    parkingSpot.parked = true;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Test if the position doesn't collide with an obstacle
    /// </summary>
    /// <param name="targetTransform"></param>
    /// <returns></returns>
    public bool CanExistOnRoad(Transform targetTransform)
    {
        // Every active piece must accept the transform; with no pieces the answer is true.
        foreach (var roadpiece in activeRoadPieces)
        {
            if (!roadpiece.CanExistOnRoad(targetTransform))
                return false;
        }
        return true;
    }

    public void ShowComingCar(Transform tran)
    {
        if (!curEnv.comingCarAllowed || GameMgr.gameState != GameState.InGame)
            return;

        // The car is placed as far beyond the target as the target is beyond the player: player at
        // 100 and target at 130 give 160.
        float dist = tran.position.z - Stc.player.transform.position.z;
        if ((curEnv.comingCarDistance > dist) && DataMgr.comingCarChance < curEnv.comingCarChance)
        {
            var pos = new Vector3(0, 0, tran.position.z + dist);
            if (Stc.comingCar == null)
            {
                Instantiate(ResMgr.instance.prefabs.comingCar, pos, Quaternion.Euler(0, 180, 0));
                Stc.comingCar.Create();
            }

            // A car that has reached its Parked state is not moved again.
            if (Stc.comingCar.state != ComingCar.State.Parked)
                Stc.comingCar.Create(pos);
        }
    }

    public void ClearPool()
    {
        DestroyObjs(objsPool);
        DestroyObjs(roadsPool);
        DestroyObjs(parkingSpotPool);
        DestroyObjs(illegalParkingSpotPool);
        DestroyObjs(spaceFillersPool);
        DestroyObjs(roadsideVehiclePool);
    }

    /// <summary>
    /// Null entries are skipped, then the list is emptied so it can be refilled.
    /// </summary>
    private void DestroyObjs<T>(List<T> objs) where T : GameObj
    {
        foreach (var obj in objs)
        {
            if (obj != null)
                Destroy(obj.gameObject);
        }
        objs.Clear();
    }
}
