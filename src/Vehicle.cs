/*
 * Base for cars in the scene. Create adds the car to SceneMgr.vehicles and brings it out of a
 * crash, and Kill removes it. SetModel replaces the visual model with a new instance, either the
 * one given or a random entry from GameMgr.cars. Crash hands the model's rigidbody to physics with
 * a push and a spin, and Recover returns it to a still, kinematic pose. LateUpdate sets engine
 * sound from speed and state, then kills the vehicle once it is behind the camera unless autoKill
 * is off.
 */
using System;
using UnityEngine;

public class Vehicle : GameObj
{
    public enum State
    {
        Driving,
        Parking,
        Parked,
        Crashed
    }
    
    public State state;
    [HideInInspector] public float speed;
    protected float baseSpeed;
    public bool autoKill = true;
    public AudioSource engineAudio;
    public VehicleModel model;

    public void SetSpeed(float speed)
    {
        // Sets both speed and baseSpeed to the same value.
        this.speed = this.baseSpeed = speed;
    }

    public override void Create()
    {
        base.Create();
        
        MonoSingleton<SceneMgr>.instance.vehicles.Add(this);
        // A vehicle still Crashed from before is reset to Parked with a kinematic body; any other
        // state is left alone.
        Recover();
    }

    public virtual void SetModel(VehicleModel target = null)
    {
        if (model != null)
        {
            Destroy(model.gameObject);
        }
        
        // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
        // picked.
        VehicleModel tar = target != null ? target : MonoSingleton<GameMgr>.instance.cars[UnityEngine.Random.Range(0, MonoSingleton<GameMgr>.instance.cars.Length)];
        model = Instantiate(tar, transform.position, transform.rotation);
    
        model.transform.SetParent(transform);
        model.owner = this;
        model.gameObject.name = "Model";

        // The Player keeps its own object name; other vehicles take the chosen prefab's name.
        if (!(this is Player))
        {
            gameObject.name = tar.gameObject.name;
        }
    }

    public virtual void Crash(VehicleModel skin)
    {
        // Uses the other model's rigidbody velocity as the push.
        Crash(skin.body.velocity);
    }

    public virtual void Crash(Vector3 push)
    {
        // Only the first crash has any effect. The state is set before the model check, so a
        // vehicle without a model still counts as crashed.
        if (state != State.Crashed)
        {
            state = State.Crashed;

            if (model == null)
            {
                return;
            }
            // Swaps the x and z parts of the push and scales by 100. For example, push (1, 0, 2)
            // gives torque (200, 0, 100).
            Vector3 torque = new Vector3(push.z, 0, push.x) * 100;
            model.body.isKinematic = false;
            model.body.interpolation = RigidbodyInterpolation.Interpolate;
            model.body.ResetCenterOfMass();
            model.body.ResetInertiaTensor();
            model.body.velocity = push * 1.5f;
            model.body.AddTorque(torque, ForceMode.Impulse);
        }
    }

    public override void Kill()
    {
        base.Kill();
        
        MonoSingleton<SceneMgr>.instance.vehicles.Remove(this);
    }

    public virtual void LateUpdate()
    {
        if (engineAudio != null)
        {
            engineAudio.enabled = Audio.enabled;
            
            if (Audio.enabled)
            {
                // Pitch is 1 at DataMgr.defaultSpeed (10) and rises 0.05 per unit. At speed 17 it
                // is 1.35.
                engineAudio.pitch = 1f + (speed - DataMgr.defaultSpeed) * 0.05f;
                if (state == State.Driving && Time.timeScale > 0f)
                {
                    // Fades in at one volume unit per real second, up to 0.15, which takes about
                    // 0.15 s from silence.
                    if (engineAudio.volume < 0.15f)
                    {
                        engineAudio.volume += Time.unscaledDeltaTime;
                    }
                    else
                    {
                        engineAudio.volume = 0.15f;
                    }
                }
                else if (engineAudio.volume > 0f)
                {
                    // Fades out at a quarter of that rate, with pitch falling too; from 0.15 this
                    // takes 0.6 s. Unscaled time keeps the fade going when timeScale is 0.
                    engineAudio.volume -= Time.unscaledDeltaTime * 0.25f;
                    engineAudio.pitch -= Time.unscaledDeltaTime * 0.25f;
                    if (engineAudio.volume <= 0f)
                    {
                        engineAudio.enabled = false;
                    }
                }
            }
        }

        if (!autoKill) return;
        // Compares the vehicle's pivot with the camera's z, so the vehicle is removed as soon as
        // its centre passes behind the camera.
        if (transform.position.z < Stc.camera.transform.position.z)
        {
            Kill();
        }
    }

    /// <summary>
    /// Reverses Crash: the body becomes kinematic and stops, and the model snaps back to its
    /// parent's origin and rotation.
    /// </summary>
    public virtual void Recover()
    {
        if (state == State.Crashed)
        {
            state = State.Parked;
            if (model != null)
            {
                model.boxCollider.enabled = true;
                model.body.isKinematic = true;
                model.body.interpolation = RigidbodyInterpolation.None;
                model.body.ResetCenterOfMass();
                model.body.ResetInertiaTensor();
                model.body.velocity = Vector3.zero;
                model.body.angularVelocity = Vector3.zero;
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
            }
        }
    }
}
