/*
 * Road segment that adds itself to SceneMgr's active road pieces while alive and removes itself
 * when killed. On Awake it can create a decoration prefab through its AutoLoader. A piece may mark
 * an obstacle band along z, from obstacleStart to obstacleEnd relative to its own position. On
 * Start it kills vehicles already overlapping that band on the blocked side and moves SceneMgr's
 * next free side position past the band. Each update kills the piece once it is well behind the
 * camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RoadPiece : GameObj
{
    /// <summary>
    /// Settings for creating one prefab instance under a chosen parent with a given local position,
    /// rotation and scale.
    /// </summary>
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
            // The parent is set before the local values, so they are relative to the parent, or
            // world values if parent is null.
            targetTran.SetParent(parent);
            targetTran.localScale = scale;
            targetTran.localPosition = position;
            targetTran.localEulerAngles = rotation;

            return targetTran;
        }
    }

    /// <summary>
    /// Full length along z; isContain checks half of it on each side of the piece's position.
    /// </summary>
    public float size = 60;
    public bool allowParkingSopt = true;
    public bool obstacleLeft;
    public bool obstacleRight;
    /// <summary>
    /// The obstacle offsets are z distances from the piece's position, not from its start edge.
    /// </summary>
    public float obstacleStart;
    public float obstacleEnd = 10;
    public RoadType type;
    public AutoLoader loader;
    
    public override void Awake()
    {
        base.Awake();
        
        if (loader.auto)
        {
            loader.Load();
        }
    }


    public override void Create()
    {
        base.Create();
        
        MonoSingleton<SceneMgr>.instance.activeRoadPieces.Add(this);
    }

    public override void Kill()
    {
        base.Kill();
        
        MonoSingleton<SceneMgr>.instance.activeRoadPieces.Remove(this);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Draws thin 14-wide markers at the two obstacle offsets in the scene view.
        Vector3 s = new Vector3(14, 10, 0.1f);
        Gizmos.DrawCube(transform.position + new Vector3(0, 0, obstacleStart), s);
        Gizmos.DrawCube(transform.position + new Vector3(0, 0, obstacleEnd), s);
    }

    /// <summary>
    /// Only pieces without parking spots report anything. The check is strict on both ends: for a
    /// piece at z 100 with start 0 and end 10, z 105 is inside and z 110 is not.
    /// </summary>
    public bool RoadObstacleContains(Transform tran)
    {
        if (!allowParkingSopt)
        {
            Vector3 pos = tran.position;
            
            if (pos.z > transform.position.z + obstacleStart)
            {
                if (pos.z < transform.position.z + obstacleEnd)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Pieces that allow parking accept any position. Other pieces reject positions inside their
    /// length: for size 60 at z 100, that is 70 &lt; z &lt; 130.
    /// </summary>
    public bool CanExistOnRoad(Transform tran)
    {
        return allowParkingSopt || !isContain(tran.position);
    }

    public bool isContain(Vector3 pos)
    {
        return pos.z > transform.position.z - size / 2 && pos.z < transform.position.z + size / 2;
    }
    
    public override void Init()
    {
        CustomHelper.BatchChildren(gameObject);
    }
    
    void Start()
    {
        var vehicles = MonoSingleton<SceneMgr>.instance.vehicles;
        // Iterates a copy, because vehicle.Kill removes the vehicle from this same list.
        foreach (var vehicle in vehicles.ToArray())
        {
            if (vehicle.model.boxCollider != null)
            {
                Vector3 pos = vehicle.transform.position;
                // Uses half the collider's extents, so the overlap test covers the car's front and
                // back, not just its pivot. This local size shadows the size field.
                Vector3 size = vehicle.model.boxCollider.size * 0.5f; 
                if (pos.z + size.z > transform.position.z + obstacleStart)
                {
                    if (pos.z - size.z < transform.position.z + obstacleEnd)
                    {
                        
                        // The sign of localScale.x swaps sides for mirrored pieces: at scale x -1,
                        // an obstacleLeft piece blocks cars at positive x. && binds before ||.
                        if (obstacleLeft && pos.x * Mathf.Sign(transform.localScale.x) < 0 ||
                            obstacleRight && pos.x * Mathf.Sign(transform.localScale.x) > 0)
                        {
                            // The side to update follows the car's world x sign, not the mirrored
                            // side.
                            if (pos.x < 0)
                            {
                                // Next free z on that side is at least the obstacle end plus the
                                // removed car's half length.
                                MonoSingleton<SceneMgr>.instance.lastLSidePos = Mathf.Max(MonoSingleton<SceneMgr>.instance.lastLSidePos, transform.position.z + obstacleEnd + size.z);
                            }
                            else
                            {
                                MonoSingleton<SceneMgr>.instance.lastRSidePos = Mathf.Max(MonoSingleton<SceneMgr>.instance.lastRSidePos, transform.position.z + obstacleEnd + size.z);
                            }

                            vehicle.Kill();
                        }
                    }
                }
            }
        }
    }

    public override void OnUpdate()
    {
        float zPos = transform.position.z;

        // Waits until the far end is 5 units behind the camera. For size 60 at z 100, the far end
        // is 130, so the piece is killed once the camera passes z 135.
        if (zPos + (size / 2) < Stc.camera.transform.position.z - 5)
        {
            Kill();
        }
    }
}
