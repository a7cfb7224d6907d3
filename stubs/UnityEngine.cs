// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which no registry serves: only the
// members that the game, its start and its tests call, written from those callers. It renders
// nothing and simulates no physics; Engine.cs holds the host's part (scene, messages, triggers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Quaternion Turn(Vector3 axis, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(Vector3 e) => Turn(Vector3.up, e.y) * Turn(Vector3.right, e.x) * Turn(Vector3.forward, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                double ex = Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
                double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
                double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);

        /// <summary>
        /// Faces along forward with up kept above; a zero forward gives identity.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            if (f.magnitude == 0)
            {
                return identity;
            }
            double pitch = -Math.Asin(Math.Clamp(f.y, -1, 1)) * 180 / Math.PI;
            double yaw = Math.Atan2(f.x, f.z) * 180 / Math.PI;
            return Euler(new Vector3((float)pitch, (float)yaw, 0));
        }
    }

    public struct Color
    {
        /// <summary>
        /// Gives a Color with no channels at all, whereas Unity's yellow holds red, green, blue and
        /// alpha values.
        /// </summary>
        public static Color yellow => new Color();
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
    }

    public static class Time
    {
        /// <summary>
        /// Time is stepped, not measured: every frame lasts 0.02 s, deltaTime equals that step, and
        /// time is frames times the step, so 3 s is frame 150. In Unity, deltaTime is the real
        /// frame time and fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => fixedDeltaTime;
        public static float time => Engine.frameCount * fixedDeltaTime;
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, which the tests redirect and count, where Unity writes to its
        /// own console and log file.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing, unlike Unity, which shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }

    /// <summary>
    /// These attribute constructors drop their arguments, whereas Unity's HeaderAttribute keeps its
    /// header text and its RangeAttribute keeps min and max.
    /// </summary>
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    /// <summary>
    /// A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }
        internal virtual bool Alive => !destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = (object)a == null || !a.Alive;
            bool bGone = (object)b == null || !b.Alive;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool live, prefab;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Engine.AddComponent(this, new Transform());
            Engine.created.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => Engine.SetActive(this, value);
        public T AddComponent<T>() where T : Component, new() => Engine.AddComponent(this, new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        internal override bool Alive => !destroyed && !gameObject.destroyed;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => transform.Hierarchy()
            .Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set => Engine.SetEnabled(this, value);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(c => c == routine);
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));
        public static void print(object message) => Debug.Log(message);

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wakeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A child's world pose follows its parent's position and rotation; setting parent keeps the
    /// local pose.
    /// </summary>
    public sealed class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Scale plays no part here: a child's world position is the parent's position plus the
            // rotated local offset, whereas Unity also multiplies that offset by the parent's
            // scale.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public void LookAt(Transform target) => forward = target.position - position;

        internal IEnumerable<Transform> Hierarchy() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Hierarchy()));
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>
    /// An axis-aligned box of size at its object's world position.
    /// </summary>
    public class BoxCollider : Collider
    {
        /// <summary>
        /// Has no center and ignores rotation and scale, unlike Unity's BoxCollider.
        /// </summary>
        public Vector3 size = Vector3.one;
    }

    /// <summary>
    /// Nothing falls: a body only holds its flags and turns its object.
    /// </summary>
    public class Rigidbody : Component
    {
        /// <summary>
        /// Both defaults are the reverse of Unity's, where a new Rigidbody uses gravity and is not
        /// kinematic.
        /// </summary>
        public bool useGravity;
        public bool isKinematic = true;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void MoveRotation(Quaternion rot) => rotation = rot;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (BoxCollider box in Engine.Live().OfType<BoxCollider>())
            {
                float enter = Engine.RayEnter(ray, box);
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && enter <= maxDistance && enter < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = box, distance = enter };
                }
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>
    /// Keeps the state it is told to play and its parameters; animates nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string state;
        public float normalizedTime;

        /// <summary>
        /// The layer argument is ignored, while Unity plays the state on that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            this.normalizedTime = normalizedTime;
        }

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) ? (float)value : 0;
    }

    public class AudioClip : Object { }

    /// <summary>
    /// No sound device here: each sound writes one line naming it.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip sound) => Debug.Log("[sound] " + name + " plays " + sound);
    }

    public class Material : Object { }

    public class SkinnedMeshRenderer : Component
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Live().OfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class ScriptableObject : Object { }

    /// <summary>
    /// Kept in a file, at PLAYERPREFS_PATH or beside the build, so progress stays between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");

        static Dictionary<string, int> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll() => File.Delete(FilePath);
    }

    /// <summary>
    /// Reads the game's Resources folder beside the build: a .txt file is a TextAsset, and an .asset
    /// file ("field: value" lines) the ScriptableObject class its m_Script line names.
    /// </summary>
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Directory.GetFiles(Root, path + ".*").Select(Read).FirstOrDefault();

        public static Object[] LoadAll(string path) => Directory.GetFiles(Path.Combine(Root, path))
            .OrderBy(f => f, StringComparer.Ordinal).Select(Read).Where(o => o != null).ToArray();

        static Object Read(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (file.EndsWith(".txt"))
            {
                return new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            if (!file.EndsWith(".asset"))
            {
                return null;
            }
            Dictionary<string, string> values = File.ReadAllLines(file).Where(l => l.Contains(':'))
                .Select(l => l.Split(':', 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(values["m_Script"])).First(t => t != null);
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            foreach (KeyValuePair<string, string> value in values)
            {
                FieldInfo field = type.GetField(value.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    field.SetValue(asset, field.FieldType == typeof(Material) ? new Material { name = value.Value } : Convert.ChangeType(value.Value, field.FieldType));
                }
            }
            return asset;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// A plain field here, whereas Unity's Slider.value is clamped to minValue and maxValue, 0
        /// to 1 by default, and raises onValueChanged. These UI classes also skip Unity's Graphic
        /// and Selectable bases.
        /// </summary>
        public float value;
    }

    public class Image : MonoBehaviour
    {
        public Material material;
    }
}
