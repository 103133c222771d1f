// Stands in for Unity (UnityEngine): objects, components and the scene hierarchy, only as far as
// the game's scripts and the start use them. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Host.Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component component in Host.Tree(copy).SelectMany(o => o.components))
                Host.Awaken(component);
            return copy;
        }

        public static void Destroy(GameObject obj) => Host.destroyed.Add(obj);
        public static void DontDestroyOnLoad(GameObject target) => target.keep = true;
        public static T FindObjectOfType<T>() where T : Object => Host.Find<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Host.Find<T>().ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        static bool Gone(Object o) => o is null || o.destroyed;
        internal virtual bool destroyed => false;
    }

    public enum FindObjectsSortMode { None, InstanceID }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, gone;
        readonly bool inScene;
        internal override bool destroyed => gone;

        /// <summary>A prefab is held by the scene's scripts but is not in the scene itself.</summary>
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            inScene = !prefab;
            if (inScene) Host.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (inScene) Host.Awaken(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.objects.FirstOrDefault(o => o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        internal override bool destroyed => gameObject.gone;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Host.Send(this, methodName);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine waitFor;
        internal float wakeAt;
        internal bool done;
    }

    /// <summary>Keeps the local pose; the world pose follows the parent's position and z angle.</summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal float localAngle;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Rotate(localPosition, _parent.angle);
            set => localPosition = _parent == null ? value : Rotate(value - _parent.position, -_parent.angle);
        }

        internal float angle
        {
            get => (_parent == null ? 0 : _parent.angle) + localAngle;
            set => localAngle = value - (_parent == null ? 0 : _parent.angle);
        }

        public Quaternion rotation { get => Quaternion.FromAngle(angle); set => angle = value.Angle; }
        public Quaternion localRotation => Quaternion.FromAngle(localAngle);
        public Vector3 up => Rotate(new Vector3(0, 1, 0), angle);
        public Vector3 right => Rotate(new Vector3(1, 0, 0), angle);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 worldPosition = position;
                float worldAngle = angle;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = worldPosition;
                angle = worldAngle;
            }
        }

        static Vector3 Rotate(Vector3 v, float degrees)
        {
            float radians = degrees * MathF.PI / 180, cos = MathF.Cos(radians), sin = MathF.Sin(radians);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }
}
