// Stands in for the Unity player's own part: build settings and scene loading, the player loop
// (Awake, Start, FixedUpdate with a 2D physics step and triggers, Update, coroutines, Destroy),
// held keys and printing what the screen shows. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        const float frameTime = 1f / 60;
        public static bool quitRequested { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static List<Component> asleep;
        static Action[] scenes;
        static int? sceneToLoad;
        static bool inFrame;
        static float time, fixedTime;

        /// <summary>Starts afresh with these scenes as the build settings and loads scene 0.</summary>
        public static void Boot(params Action[] buildSettings)
        {
            objects.Clear();
            destroyed.Clear();
            coroutines.Clear();
            Time.timeScale = 1;
            time = fixedTime = 0;
            quitRequested = false;
            scenes = buildSettings;
            Load(0);
        }

        /// <summary>Runs frames holding these keys, then lets them go.</summary>
        public static void Run(int frames, params KeyCode[] keys)
        {
            Input.held.UnionWith(keys);
            for (int i = 0; i < frames && !quitRequested; i++)
                Frame();
            Input.held.Clear();
            Input.heldBefore.Clear();
        }

        public static void DrawGizmos()
        {
            foreach (MonoBehaviour behaviour in Find<MonoBehaviour>().ToList())
                Send(behaviour, "OnDrawGizmos");
        }

        /// <summary>The enabled canvases' texts and sliders, then each sprite with its animator's true flags.</summary>
        public static void PrintScreen()
        {
            foreach (Canvas canvas in Find<Canvas>().Where(c => c.enabled))
                Console.WriteLine($"[{canvas.name}] " + string.Join(" | ", Tree(canvas.gameObject)
                    .Select(o => o.GetComponent<TextMeshProUGUI>()?.text ?? o.GetComponent<Slider>()?.value.ToString())
                    .Where(text => text != null)));
            foreach (SpriteRenderer sprite in Find<SpriteRenderer>())
            {
                Animator animator = sprite.GetComponent<Animator>();
                IEnumerable<string> flags = animator?.flags.Where(f => f.Value).Select(f => " " + f.Key);
                Console.WriteLine($"{sprite.name} {sprite.transform.position} {sprite.color * sprite.material.color}" +
                                  string.Concat(flags ?? Enumerable.Empty<string>()));
            }
        }

        internal static void Load(int index)
        {
            if (index < 0 || index >= scenes.Length)
            {
                Console.WriteLine($"Scene with build index {index} couldn't be loaded");
                return;
            }
            if (inFrame)
            {
                sceneToLoad = index;
                return;
            }
            objects.RemoveAll(o => !Root(o).keep);
            touching.Clear();
            asleep = new List<Component>();
            scenes[index]();
            List<Component> waking = asleep;
            asleep = null;
            foreach (Component component in waking)
                Send(component, "Awake");
        }

        /// <summary>Awake at once, or when the scene being laid out is complete.</summary>
        internal static void Awaken(Component component)
        {
            if (asleep != null) asleep.Add(component);
            else Send(component, "Awake");
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localAngle = original.transform.localAngle;
            foreach (Component component in original.components.Skip(1))
            {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(child => Tree(child.gameObject)));

        static GameObject Root(GameObject o) => o.transform.parent == null ? o : Root(o.transform.parent.gameObject);

        internal static IEnumerable<T> Find<T>() => objects.SelectMany(o => o.components).OfType<T>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Send(Component component, string message, params object[] args)
        {
            if (!(component is MonoBehaviour)) return;
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try { method.Invoke(component, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception e) => Console.WriteLine($"{e.GetType().Name}: {e.Message}");

        static void Frame()
        {
            inFrame = true;
            Time.deltaTime = frameTime * Time.timeScale;
            List<Coroutine> waiting = coroutines.ToList();
            foreach (MonoBehaviour behaviour in Find<MonoBehaviour>().ToList())
            {
                if (!behaviour.enabled || behaviour.started) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                Simulate();
            }
            Each("Update");
            time += Time.deltaTime;
            foreach (Coroutine coroutine in waiting)
                Resume(coroutine);
            Input.heldBefore = new HashSet<KeyCode>(Input.held);
            inFrame = false;

            // Destroyed objects are dropped at the end of the frame without OnDestroy being sent,
            // unlike Unity, which calls OnDestroy on their scripts.
            foreach (GameObject gone in destroyed)
            {
                gone.transform.parent?.children.Remove(gone.transform);
                foreach (GameObject o in Tree(gone))
                {
                    objects.Remove(o);
                    o.gone = true;
                }
            }
            destroyed.Clear();
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                Load(index);
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour behaviour in Find<MonoBehaviour>().Where(b => b.enabled && b.started).ToList())
                Send(behaviour, message);
        }

        /// <summary>Moves the bodies, then sends OnTriggerEnter2D to both sides of each overlap that begins.</summary>
        static void Simulate()
        {
            List<Rigidbody2D> bodies = Find<Rigidbody2D>().ToList();
            // Bodies only move in this stub; no collider ever stops or pushes one. In Unity, two
            // colliders that are not triggers collide and push apart.
            foreach (Rigidbody2D body in bodies)
                body.Step(Time.fixedDeltaTime);
            HashSet<GameObject> moving = bodies.Select(body => body.gameObject).ToHashSet();

            List<Collider2D> colliders = Find<Collider2D>().ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!moving.Contains(a.gameObject) && !moving.Contains(b.gameObject)) continue;
                    Vector3 pa = a.transform.position, pb = b.transform.position;
                    // Boxes are tested axis-aligned, ignoring rotation, and every overlap counts
                    // as a trigger. Unity rotates box colliders with their objects and sends
                    // OnTriggerEnter2D only when one collider of the pair is a trigger.
                    if (Math.Abs(pa.x - pb.x) * 2 >= a.size.x + b.size.x || Math.Abs(pa.y - pb.y) * 2 >= a.size.y + b.size.y) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (Component component in a.gameObject.components.ToList()) Send(component, "OnTriggerEnter2D", b);
                    foreach (Component component in b.gameObject.components.ToList()) Send(component, "OnTriggerEnter2D", a);
                }
            touching = now;
        }

        static void Resume(Coroutine coroutine)
        {
            if (!objects.Contains(coroutine.owner.gameObject))
                coroutines.Remove(coroutine);
            else if ((coroutine.waitFor == null || coroutine.waitFor.done) && time >= coroutine.wakeAt)
                Step(coroutine);
        }

        static void Step(Coroutine coroutine)
        {
            coroutine.waitFor = null;
            bool more;
            try { more = coroutine.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                return;
            }
            if (coroutine.routine.Current is WaitForSeconds wait) coroutine.wakeAt = time + wait.seconds;
            coroutine.waitFor = coroutine.routine.Current as Coroutine;
        }
    }
}
