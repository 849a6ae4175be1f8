using System.Collections;
using UnityEngine;

/// <summary>
/// The car the player parks: drives up the street, drifts to the kerb while the touch is held and
/// parks on release, at the kerb in self-play, or when it comes to a stop.
/// </summary>
public class Player : Vehicle
{
    // At speed 10 the car reaches the kerb (4 units aside) in 0.8 s, just as it stops, 4 units on.
    public float sideSpeed = 5f;
    public float brake = 12.5f;

    private ParkingSpot targetSpot;
    private float side = 1f;
    private bool guided;

    public override void Create()
    {
        base.Create();

        SetModel(MonoSingleton<GameMgr>.instance.GetNextCar(DataMgr.data.cars));
        // GameMgr turns autoKill on when the next car replaces this one.
        autoKill = false;
        state = State.Driving;
        SetSpeed(Mathf.Min(DataMgr.defaultSpeed + Mathf.Min(GameMgr.parkingPoints * DataMgr.speedIncreasePerPoint, DataMgr.maxSpeedIncrease), DataMgr.maxCarSpeed));
    }

    public void ShowSpawnFx()
    {
        Instantiate(ResMgr.instance.prefabs.vehicleSpawnEffect, transform.position, transform.rotation);
    }

    /// <summary>
    /// Forward distance a park started now carries the car before it reaches the kerb or stops.
    /// </summary>
    public float DriftDistance()
    {
        float t = Mathf.Min(DataMgr.roadWidth / sideSpeed, speed / brake);
        return speed * t - brake * t * t / 2f;
    }

    private void Update()
    {
        // Runs only in a round or the menu's self-play; after game over the car stays where it is.
        if ((state != State.Driving && state != State.Parking) || (GameMgr.gameState != GameState.InGame && GameMgr.gameState != GameState.Start))
        {
            return;
        }

        if (state == State.Driving)
        {
            if (GameMgr.autoPlay)
            {
                ParkingSpot spot = MonoSingleton<SceneMgr>.instance.GetClosestParkingSpot(transform.position);
                if (spot != null && spot.transform.position.z - transform.position.z <= DriftDistance())
                {
                    StartPark(spot);
                }
            }
            else if (Input.GetMouseButtonDown(0) && !TouchControls.IsPointerBlocked())
            {
                StartPark(MonoSingleton<SceneMgr>.instance.GetClosestParkingSpot(transform.position));
            }
        }

        if (state == State.Driving)
        {
            transform.position += Vector3.forward * (speed * Time.deltaTime);
            return;
        }

        // Slides aside to the kerb and brakes; the average of both speeds makes the distance exact.
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x + side * sideSpeed * Time.deltaTime, -DataMgr.roadWidth, DataMgr.roadWidth);
        float newSpeed = Mathf.Max(speed - brake * Time.deltaTime, 0f);
        pos.z += (speed + newSpeed) * 0.5f * Time.deltaTime;
        speed = newSpeed;
        transform.position = pos;
        model.transform.localRotation = Quaternion.Euler(0f, 90f * pos.x / DataMgr.roadWidth, 0f);

        // A guided park waits for ParkGuideCar.
        if (!guided && (speed <= 0f || (GameMgr.autoPlay ? Mathf.Abs(pos.x) >= DataMgr.roadWidth : Input.GetMouseButtonUp(0))))
        {
            Park();
        }
    }

    /// <summary>
    /// Drifts towards the spot's side, or the right kerb when there is no spot.
    /// </summary>
    private void StartPark(ParkingSpot spot)
    {
        targetSpot = spot;
        side = spot != null ? Mathf.Sign(spot.transform.position.x) : 1f;
        state = State.Parking;

        model.skidding = true;
        foreach (VehicleModel.Wheel wheel in model.wheels)
        {
            if (wheel.type != VehicleModel.Wheel.Type.Rear)
            {
                continue;
            }

            wheel.skidTrail = Instantiate(ResMgr.instance.prefabs.skidTrail, wheel.transform.position, transform.rotation);
            wheel.skidTrail.owner = model;
            wheel.skidTrail.targetWheel = wheel;
            wheel.skidSmoke = Instantiate(ResMgr.instance.prefabs.wheelSkidSmoke, wheel.transform);
        }

        Audio.PlayClip(ResMgr.instance.sounds.skid);
    }

    private void StopEffects()
    {
        model.skidding = false;
        foreach (VehicleModel.Wheel wheel in model.wheels)
        {
            wheel.StopEffects();
        }
    }

    private void Park()
    {
        state = State.Parked;
        speed = 0f;
        StopEffects();

        GameMgr mgr = MonoSingleton<GameMgr>.instance;
        if (!MonoSingleton<SceneMgr>.instance.ValidateParkingSpot(transform.position, model.vehicleLength))
        {
            bool atKerb = Mathf.Abs(transform.position.x) > 1.5f;
            Audio.PlayClip(atKerb ? ResMgr.instance.sounds.illegalParking : ResMgr.instance.sounds.missParking);
            mgr.GameOver(atKerb ? FailEnum.WrongParking : FailEnum.DidntParking);
            return;
        }

        int bonus = model.GetParkingBonus();
        DataMgr.AddScore(bonus);
        GameMgr.parkingPoints += bonus;

        bool perfect = targetSpot != null && Mathf.Abs(targetSpot.transform.position.z - transform.position.z) <= 0.5f;
        if (perfect)
        {
            DataMgr.GetPerfectScore();
            ShowFx(ResMgr.instance.parkPerfectFx);
            Audio.PlayClip(ResMgr.instance.sounds.parkPerfect);
        }
        else
        {
            DataMgr.ResetStreak();
            ShowFx(ResMgr.instance.parkFx);
            Audio.PlayClip(ResMgr.instance.sounds.park);
        }

        if (ResMgr.instance.scoreNumberFx != null)
        {
            ShowFx(ResMgr.instance.scoreNumberFx);
            ResMgr.instance.scoreNumberFx.ShowText("+" + bonus, perfect ? "PERFECT" : "");
        }

        Stc.camera.Shake(side < 0f ? ParkDirection.Left : ParkDirection.Right, 5f, 0.5f);
        Vibration.Vibrate();
        DataMgr.SubDrivingCount();

        if (GameMgr.gameState != GameState.InGame)
        {
            mgr.CreatePlayer(0.5f);
            return;
        }

        if (!DataMgr.data.tutorialComplete)
        {
            if (transform.position.x < 0f)
            {
                mgr.tutorialParkedLeft = true;
            }
            else
            {
                mgr.tutorialParkedRight = true;
            }

            if (mgr.tutorialParkedLeft && mgr.tutorialParkedRight)
            {
                DataMgr.data.tutorialComplete = true;
                DataMgr.Save();
            }
        }

        if (DataMgr.score >= DataMgr.customsScore)
        {
            mgr.levelComplete = true;
            mgr.LevelFinished();
            StartCoroutine(FinishLevel());
        }
        else if (DataMgr.curDrivingCount <= 0)
        {
            mgr.GameOver(FailEnum.DidntParking);
        }
        else
        {
            mgr.CreatePlayer(0.5f);
        }
    }

    private void ShowFx(GameFX fx)
    {
        if (fx != null)
        {
            fx.transform.position = transform.position;
            fx.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Waits out the camera's finish (GameCamera.FinishAnimation lasts 1.5 s) before the win.
    /// </summary>
    private IEnumerator FinishLevel()
    {
        yield return new WaitForSeconds(1.5f);

        MonoSingleton<GameMgr>.instance.GameOver(FailEnum.None, true);
    }

    public override void Crash(Vector3 push)
    {
        if (state == State.Crashed)
        {
            return;
        }

        base.Crash(push);
        StopEffects();
        Instantiate(ResMgr.instance.prefabs.hardCrashFX, transform.position, transform.rotation);
        Audio.PlayClip(ResMgr.instance.sounds.crash);
        Vibration.Vibrate();
        Stc.camera.Shake(transform.position.x < 0f ? ParkDirection.Left : ParkDirection.Right, 10f, 0.5f);
        MonoSingleton<GameMgr>.instance.GameOver(FailEnum.Crash);
    }

    /// <summary>
    /// The oncoming car hit this car; the push is that car's motion.
    /// </summary>
    public void CrashPark(ComingCar car)
    {
        Crash(new Vector3(0f, 0f, -car.speed));
    }

    /// <summary>
    /// Tutorial press: starts the park towards the guided spot and leaves the release to
    /// ParkGuideCar.
    /// </summary>
    public void ParkGuide()
    {
        StartPark(MonoSingleton<SceneMgr>.instance.GetClosestParkingSpot(transform.position));
        guided = true;

        // The guide stops the car about 9 units before the spot: this drift brakes to a stop in it,
        // reaching the kerb as it stops, so it keeps clear of the car parked before the spot.
        brake = speed * speed / (2f * (targetSpot.transform.position.z - transform.position.z));
        sideSpeed = DataMgr.roadWidth * brake / speed;
    }

    /// <summary>
    /// Tutorial release: puts the car in the guided spot and parks it there.
    /// </summary>
    public void ParkGuideCar()
    {
        guided = false;
        transform.position = targetSpot.transform.position;
        model.transform.localRotation = Quaternion.Euler(0f, 90f * side, 0f);
        Park();
    }
}
