// Stands in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement) and TextMeshPro
// (TMPro): the built-in components the scripts use. It is not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum RigidbodyInterpolation2D { None, Interpolate }

    /// <summary>A body of mass 1 that the host's physics step moves.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyInterpolation2D interpolation;
        float angularVelocity;
        float? targetRotation;

        public float rotation => transform.angle;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;

        public void AddTorque(float torque, ForceMode2D mode) =>
            angularVelocity += mode == ForceMode2D.Impulse ? torque : torque * Time.fixedDeltaTime;

        public void MoveRotation(float angle) => targetRotation = angle;

        internal void Step(float dt)
        {
            velocity *= 1 / (1 + dt * drag);
            transform.position += (Vector3)(velocity * dt);
            transform.angle = targetRotation ?? transform.angle + angularVelocity * dt;
            targetRotation = null;
        }
    }

    /// <summary>A box of the given size round the object's position.</summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Material material = new Material();

        internal override Component Copy()
        {
            SpriteRenderer copy = (SpriteRenderer)base.Copy();
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    public class Animator : Component
    {
        internal Dictionary<string, bool> flags = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => flags[name] = value;

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();
            copy.flags = new Dictionary<string, bool>(flags);
            return copy;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// Writes the clip's name to the console and plays no audio, unlike Unity's AudioSource,
        /// which plays the clip.
        /// </summary>
        public void Play() => Console.WriteLine($"sound: {clip?.name}{(loop ? " (loop)" : "")}");
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it neither clamps it to a range nor raises a change
        /// event. Unity's Slider clamps to minValue..maxValue (0 to 1 by default) and invokes
        /// onValueChanged.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.Load(sceneBuildIndex);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
