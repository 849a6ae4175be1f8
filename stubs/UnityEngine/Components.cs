// Stand-in for the Unity engine's built-in components and assets: Rigidbody and BoxCollider hold their
// values and move nothing; Animator keeps time in its state and sends a state's event when it ends;
// AudioSource and AudioClip play nothing but record what plays; the rest exist and do no more.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public void ResetCenterOfMass()
        {
        }

        public void ResetInertiaTensor()
        {
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Torque goes straight into angularVelocity, ignoring mode, mass and inertia; Unity
            // applies it through physics.
            angularVelocity += torque;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
    }

    public class AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class StateSetting
        {
            public string name;
            public float length = 1f;
            public string eventMessage;
        }

        /// <summary>Host hook: the state that plays when the animator is enabled.</summary>
        public string defaultState;
        public List<StateSetting> states = new List<StateSetting>();
        public AnimatorUpdateMode updateMode;
        string current;
        float time;
        bool ended;

        /// <summary>Host hook: how long a state lasts, one second unless set.</summary>
        public void SetStateLength(string state, float seconds)
        {
            Setting(state).length = seconds;
        }

        /// <summary>Host hook: a message sent to this object when the state ends, as a clip's event.</summary>
        public void AddStateEvent(string state, string message)
        {
            Setting(state).eventMessage = message;
        }

        StateSetting Setting(string state)
        {
            var s = states.Find(x => x.name == state);
            if (s == null)
            {
                s = new StateSetting { name = state };
                states.Add(s);
            }
            return s;
        }

        public void Play(string state)
        {
            current = state;
            time = 0f;
            ended = false;
        }

        /// <summary>
        /// Does nothing here; Unity sets the trigger parameter.
        /// </summary>
        public void SetTrigger(string name)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            var s = states.Find(x => x.name == current);
            return new AnimatorStateInfo { normalizedTime = time / (s != null ? s.length : 1f) };
        }

        void OnEnable()
        {
            Play(defaultState);
        }

        void Update()
        {
            time += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            var s = states.Find(x => x.name == current);
            if (!ended && s != null && time >= s.length)
            {
                ended = true;
                if (!string.IsNullOrEmpty(s.eventMessage))
                {
                    gameObject.SendMessage(s.eventMessage);
                }
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        bool playing;

        public bool isPlaying
        {
            // Stays true until Stop even for a clip that is not looping; Unity turns false when
            // the clip ends.
            get { return playing && isActiveAndEnabled; }
        }

        public void Play()
        {
            playing = true;
            if (!loop && clip != null)
            {
                EngineHost.soundsPlayed.Add(clip.name);
            }
        }

        public void Stop()
        {
            playing = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip != null)
            {
                EngineHost.soundsPlayed.Add(clip.name);
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;

        public override string ToString()
        {
            return text;
        }
    }

    public class Camera : Behaviour
    {
        public Rect pixelRect;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;

        /// <summary>
        /// Does nothing here; Unity advances the particles.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class MeshRenderer : Component
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>Linear through the keys, held at the ends.</summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (t <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    // Unity blends with the key tangents, not in a straight line.
                    return Mathf.Lerp(a.value, b.value, Mathf.InverseLerp(a.time, b.time, t));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }
    }
}
