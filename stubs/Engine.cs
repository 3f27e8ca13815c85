// Stand-in for the Unity engine: only the members that the scripts in src/ call, plus the few
// calls the host side (example/) makes where the editor, physics and player loop would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /** Base of every engine object; a destroyed one compares equal to null. */
    public class Object
    {
        public string name;
        internal bool destroyed, kept;

        internal virtual bool Gone => destroyed;

        public override string ToString() => name;

        public static bool operator ==(Object a, Object b) => a is null || a.Gone ? b is null || b.Gone : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static void DontDestroyOnLoad(Object o) => o.kept = true;

        /** Calls OnDestroy on each component, destroys the children, then takes it out of the scene. */
        public static void Destroy(GameObject g)
        {
            if (g == null)
                return;
            foreach (var c in g.components.ToArray())
                GameObject.Send(c, "OnDestroy");
            foreach (var child in GameObject.scene.Where(o => o.transform.parent == g.transform).ToArray())
                Destroy(child);
            g.destroyed = true;
            GameObject.scene.Remove(g);
        }

        /** A copy of the original's components and field values; references to the original point at the copy. */
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            var map = new Dictionary<object, object> { [original] = copy };
            foreach (var c in original.components)
                copy.components.Add((Component)(map[c] = Activator.CreateInstance(c.GetType())));
            foreach (var c in original.components)
            {
                ((Component)map[c]).gameObject = copy;
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        f.SetValue(map[c], v != null && map.ContainsKey(v) ? map[v] : v);
                    }
            }
            foreach (var c in copy.components.ToArray())
                GameObject.Send(c, "Awake");
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.Where(g => g.active).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    /** An object of the scene (or, taken out of GameObject.scene by the host, an asset such as a prefab). */
    public class GameObject : Object
    {
        /** The active scene's objects, oldest first; the host side builds and clears it. */
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        public GameObject gameObject => this;

        public void SetActive(bool value) => active = value;

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component, new()
        {
            foreach (RequireComponent r in typeof(T).GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(r.type.IsInstanceOfType))
                    typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(r.type).Invoke(this, null);
            var c = new T { gameObject = this };
            components.Add(c);
            Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? scene.Where(g => g.transform.parent == transform).Select(g => g.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray())
                Send(c, methodName, value);
        }

        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.active && g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(g => g.active && g.tag == tag).ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /** Calls a message method of any visibility; a script's exception is printed as the console prints it. */
        internal static void Send(Component c, string method, object value = null)
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        internal override bool Gone => gameObject.destroyed;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;

        /** Moves along the object's own facing. */
        public void Translate(Vector3 v) => position = position + rotation * v;

        public void Rotate(Vector3 euler) => rotation.eulerAngles = rotation.eulerAngles + euler;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt(Dot(a - b, a - b));

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
    }

    /** Holds the turn as Euler angles; only the turn about Y acts on vectors. */
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double a = q.eulerAngles.y * Math.PI / 180;
            return new Vector3((float)(v.x * Math.Cos(a) + v.z * Math.Sin(a)), v.y, (float)(v.z * Math.Cos(a) - v.x * Math.Sin(a)));
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    /** The speaker: each sound that starts or stops prints one line naming the object and the clip. */
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int priority = 128;
        public float volume = 1, pitch = 1, maxDistance = 500;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine(gameObject.name + ": play " + clip);
        }

        public void Stop()
        {
            if (isPlaying)
                Console.WriteLine(gameObject.name + ": stop " + clip);
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip c) => Console.WriteLine(gameObject.name + ": one shot " + c);
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    /** A sphere around its transform's position. */
    public class Collider : Component
    {
        public float radius = 1;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction * (1 / Vector3.Distance(direction, new Vector3()));
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /** Every collider that the segment passes through, but the one it starts in. */
        public static RaycastHit[] RaycastAll(Ray ray, float distance) =>
            Object.FindObjectsOfType<Collider>().Where(c =>
            {
                var p = c.transform.position;
                var t = Math.Clamp(Vector3.Dot(p - ray.origin, ray.direction), 0, distance);
                return Vector3.Distance(p, ray.origin + ray.direction * t) <= c.radius && Vector3.Distance(p, ray.origin) > c.radius;
            }).Select(c => new RaycastHit { collider = c }).ToArray();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type type) => this.type = type;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime;

        /** One frame, as the player loop runs it: Start where not yet run, then FixedUpdate, then Update. */
        public static void Frame(float length)
        {
            deltaTime = length;
            var all = Object.FindObjectsOfType<Component>().Where(c => !(c is Behaviour b) || b.enabled).ToArray();
            foreach (var c in all.Where(c => !c.started && Live(c)))
            {
                c.started = true;
                GameObject.Send(c, "Start");
            }
            foreach (var method in new[] { "FixedUpdate", "Update" })
                foreach (var c in all.Where(Live))
                    GameObject.Send(c, method);
        }

        /** Still in the scene and active: a script earlier in the frame may have destroyed or hidden it. */
        static bool Live(Component c) => !c.Gone && c.gameObject.active;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Application
    {
        /** Set by Quit; the host ends when it is. */
        public static bool quit;

        public static void Quit()
        {
            Console.WriteLine("Application quit.");
            quit = true;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour { }

    public class Button : Behaviour { }

    public class RawImage : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /** The host side registers how each scene is built; active is the one loaded last. */
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        public static string active;

        /** Destroys what DontDestroyOnLoad does not keep, newest first, then builds the named scene. */
        public static void LoadScene(string name)
        {
            foreach (var g in GameObject.scene.Where(g => !g.kept).Reverse().ToArray())
                Object.Destroy(g);
            active = name;
            builders[name]();
        }
    }
}

namespace UnityEngine.InputSystem
{
    /** Carries an action's value to the On<Action> message. */
    public class InputValue
    {
        readonly object value;

        public InputValue(object value) => this.value = value;

        public T Get<T>() => (T)value;
    }
}
