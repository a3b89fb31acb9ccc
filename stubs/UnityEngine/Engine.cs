// Stand-in for the Unity engine, not the engine itself: the frame loop, coroutines, contacts, time,
// input, saved settings and the attributes. Engine is the host's side: reset a scene, run frames.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static TextWriter output = System.Console.Out;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static int frameCount;

        // Ends the running scene: its objects are destroyed and game time starts again at 0.
        public static void reset()
        {
            foreach (GameObject o in objects.ToArray())
            {
                Object.Destroy(o);
            }
            routines.Clear();
            touching.Clear();
            frameCount = 0;
            Time.time = 0;
        }

        // Takes a template object (a prefab) and its children out of the running scene.
        public static GameObject prefab(GameObject template)
        {
            objects.Remove(template);
            foreach (Transform child in template.transform.children)
            {
                prefab(child.gameObject);
            }
            return template;
        }

        public static void run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--)
            {
                frame();
            }
        }

        public static void frame()
        {
            frameCount++;
            Time.time = frameCount * Time.deltaTime;
            // FixedUpdate runs exactly once per frame here, before bodies move, whereas Unity
            // calls it on its own fixed timestep, zero or more times per rendered frame.
            foreach (MonoBehaviour b in active<MonoBehaviour>().Where(b => b.started))
            {
                call(b, "FixedUpdate");
            }
            foreach (Rigidbody body in active<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
            contacts();
            foreach (MonoBehaviour b in active<MonoBehaviour>())
            {
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in active<MonoBehaviour>().Where(b => b.started))
            {
                call(b, "Update");
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.done && frameCount >= r.frame && Time.time >= r.until)
                {
                    r.step();
                }
            }
            routines.RemoveAll(r => r.done);
            Input.keysDown.Clear();
            Input.buttonsHeld.Clear();
        }

        internal static void log(string line) => output.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " " + line);

        internal static Coroutine startRoutine(Behaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            r.step();
            return r;
        }

        // A coroutine ends with its object's deactivation or destruction.
        internal static void stopInactiveRoutines()
        {
            foreach (Routine r in routines)
            {
                r.done |= r.owner == null || !r.owner.gameObject.activeInHierarchy;
            }
        }

        static List<T> active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        // Calls a message such as Update on a behaviour that is enabled on an active object. As in
        // the engine, an exception is shown and the game goes on.
        static void call(MonoBehaviour b, string message, params object[] args)
        {
            if (b.enabled && b.gameObject.activeInHierarchy)
            {
                MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                try
                {
                    method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
                }
                catch (System.Exception e)
                {
                    log(e.GetType().Name + " in " + b.GetType().Name + "." + message + ": " + e.Message);
                }
            }
        }

        static void tell(Collider c, string message, object arg)
        {
            foreach (MonoBehaviour b in c.GetComponents<MonoBehaviour>())
            {
                call(b, message, arg);
            }
        }

        // Spheres that begin to overlap collide, or trigger where either is a trigger; a trigger
        // also tells when they part.
        static void contacts()
        {
            Collider[] colliders = active<Collider>().Where(c => c.enabled).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    float reach = a.radius + b.radius;
                    if ((a.transform.position - b.transform.position).sqrMagnitude > reach * reach)
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                    {
                        continue;
                    }
                    // Unity sends neither message unless one of the pair has a Rigidbody, pushes
                    // colliding bodies apart and also sends OnCollisionExit; here every
                    // overlapping pair is told, nothing is moved, and only triggers hear of
                    // parting.
                    if (a.isTrigger || b.isTrigger)
                    {
                        tell(a, "OnTriggerEnter", b);
                        tell(b, "OnTriggerEnter", a);
                    }
                    else
                    {
                        tell(a, "OnCollisionEnter", new Collision { collider = b });
                        tell(b, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                tell(a, "OnTriggerExit", b);
                tell(b, "OnTriggerExit", a);
            }
            touching = now;
        }

        class Routine : Coroutine
        {
            internal Behaviour owner;
            internal IEnumerator body;
            internal int frame;
            internal float until;

            // Runs to the next yield; null and WaitForEndOfFrame resume in the next frame.
            internal void step()
            {
                if (!body.MoveNext())
                {
                    done = true;
                    return;
                }
                frame = frameCount + 1;
                until = body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            }
        }
    }

    public class Coroutine
    {
        internal bool done;
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Every frame lasts exactly 1/90 s, so run(1) gives 90 frames, whereas in Unity deltaTime
        /// is the measured length of each frame and varies.
        /// </summary>
        public static float deltaTime => 1f / 90;
    }

    public enum KeyCode { RightArrow, LeftArrow, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5 }

    // The host says which keys go down and which buttons are held during the next frame.
    public static class Input
    {
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static HashSet<string> buttonsHeld = new HashSet<string>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static bool GetButton(string buttonName) => buttonsHeld.Contains(buttonName);
    }

    // Kept in a file in the working folder; a key never set reads 0.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";

        static Dictionary<string, float> load()
        {
            return !File.Exists(file) ? new Dictionary<string, float>() : File.ReadAllLines(file).Select(line => line.Split('='))
                .ToDictionary(pair => pair[0], pair => float.Parse(pair[1], CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key) => load().TryGetValue(key, out float value) ? value : 0;

        public static void SetFloat(string key, float value)
        {
            Dictionary<string, float> all = load();
            all[key] = value;
            File.WriteAllLines(file, all.Select(pair => pair.Key + "=" + pair.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Unity resumes a routine that yields this after rendering, still within the same frame; here
    /// it waits for the next frame like a null yield.
    /// </summary>
    public class WaitForEndOfFrame
    {
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspectorAttribute : System.Attribute
    {
    }

    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
