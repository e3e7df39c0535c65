// Stand-in for the Unity engine's objects, components, transforms, values, audio, animator and
// Resources: only what the game's scripts and the start call. Sounds and animation triggers are
// printed as lines, in place of a speaker and an animation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal bool destroyed;

        // A destroyed object counts as null, as in Unity.
        public static bool operator ==(Object a, Object b) => IsAlive(a) ? ReferenceEquals(a, b) : !IsAlive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool IsAlive(Object obj) => obj is not null && !obj.destroyed;

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.destroying.Add(obj);
        }

        // The clone keeps its local position under the new parent.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
        {
            var source = original is Component component ? component.gameObject : original as GameObject;
            var clones = new Dictionary<Object, Object>();
            var clone = Clone(source, clones);
            foreach (var (from, to) in clones.Where(pair => pair.Key is Component))
            {
                foreach (var field in Serialized.Fields(from.GetType()))
                {
                    field.SetValue(to, Remap(field.GetValue(from), clones));
                }
            }
            // worldPositionStays is ignored and the clone always keeps its local position; Unity
            // keeps the world position when it is true.
            clone.transform.SetParent(parent);
            Engine.Awake(clones.Values.OfType<MonoBehaviour>());
            return (T)clones[original];
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> clones)
        {
            var clone = new GameObject(source.name, source.components.Select(c => c.GetType()).ToArray());
            clone.SetActive(source.activeSelf);
            clones[source] = clone;
            for (int i = 0; i < source.components.Count; i++)
            {
                clones[source.components[i]] = clone.components[i];
            }
            foreach (var child in source.transform.children)
            {
                Clone(child.gameObject, clones).transform.SetParent(clone.transform);
            }
            return clone;
        }

        // References into the cloned hierarchy, event listeners' targets too, point at the clones.
        internal static object Remap(object value, Dictionary<Object, Object> clones)
        {
            if (value is Object obj && clones.TryGetValue(obj, out var clone))
            {
                return clone;
            }
            return value is Events.UnityEventBase unityEvent ? unityEvent.Clone(clones) : value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        private bool _active = true;

        /// <summary>
        /// A UI object, one listing RectTransform, gets a RectTransform as its transform.
        /// </summary>
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            AddComponent(componentTypes.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.roots.Add(this);
            foreach (var type in componentTypes.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes: a behaviour not yet woken gets Awake at the next
            // Engine.Frame, and OnEnable and OnDisable are never called, while Unity runs them
            // within SetActive.
            _active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Serializable fields left null get a new value, as Unity's serializer gives them.
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            foreach (var field in Serialized.Fields(type).Where(f => f.GetValue(component) == null))
            {
                if (field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                // Awake waits for the next Engine.Frame or an Instantiate, unlike Unity, which
                // calls it inside AddComponent on an active object.
                Engine.pending.Add(behaviour);
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        internal readonly List<Transform> children = new List<Transform>();

        private Transform _parent;

        public Transform parent => _parent;

        public Vector3 position
        {
            // Parents' rotation and scale are ignored here; Unity's world position applies them.
            get => (_parent is null ? Vector3.zero : _parent.position) + localPosition;
            set => localPosition = value - (_parent is null ? Vector3.zero : _parent.position);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Local position is kept; Unity's one-argument SetParent keeps the world position and
        /// changes localPosition.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (_parent is null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                _parent.children.Remove(this);
            }
            _parent = newParent;
            if (newParent is null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                newParent.children.Add(this);
            }
        }

        public void SetAsLastSibling()
        {
            SetParent(_parent);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            // This is plain localPosition here; in Unity it is the pivot's position relative to
            // the anchors and in general differs from localPosition.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        // The running coroutine stops at its next yield.
        public void StopAllCoroutines()
        {
            foreach (var coroutine in Engine.coroutines.Where(c => c.owner == this))
            {
                coroutine.stopped = true;
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal bool endOfFrame;
        internal bool stopped;
        internal int lastFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        // Reads the asset Resources/path.json beside the program.
        public static T Load<T>(string path) where T : Object
        {
            // An absent file throws here, where Unity's Resources.Load returns null.
            using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json")));
            return (T)Serialized.Read(json.RootElement, typeof(T));
        }
    }

    internal static class Serialized
    {
        // Unity's rule: public or [SerializeField] instance fields, base classes' too, never [NonSerialized].
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        yield return field;
                    }
                }
            }
        }

        // Nested objects, assets (words, clips) among them, stand inline; enums are given by name.
        public static object Read(JsonElement json, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, json.ToString());
            }
            if (type.IsPrimitive || type == typeof(string))
            {
                return json.Deserialize(type);
            }
            var value = Activator.CreateInstance(type, true);
            if (value is IList list)
            {
                foreach (var item in json.EnumerateArray())
                {
                    list.Add(Read(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            foreach (var field in Fields(type))
            {
                if (json.TryGetProperty(field.Name, out var fieldJson))
                {
                    field.SetValue(value, Read(fieldJson, field.FieldType));
                }
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }
    }

    public static class Application
    {
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            // Only sets the flag that Program's input loop checks; Unity closes the built player.
            quitRequested = true;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);

        /// <summary>
        /// Prints #RRGGBB; Unity's Color.ToString gives RGBA with four floats.
        /// </summary>
        public override string ToString() => $"#{(int)(r * 255):X2}{(int)(g * 255):X2}{(int)(b * 255):X2}";
    }

    /// <summary>
    /// A blank placeholder: a name and a length, no samples.
    /// </summary>
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public bool ignoreListenerPause;

        private bool _playing;
        private float _startTime;

        public bool isPlaying => _playing && (loop || Time.time - _startTime < clip.length);

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
            Console.WriteLine($"{gameObject.name}: {clip.name}{(loop ? " (looped)" : string.Empty)}");
        }

        public void Stop()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine($"{gameObject.name}: {oneShot.name}");
        }
    }

    public static class AudioListener
    {
        /// <summary>
        /// Only a flag: no source in this stub reads it, so nothing pauses, whereas Unity pauses
        /// every source not set to ignore the listener pause.
        /// </summary>
        public static bool pause;
    }

    public class Animator : Component
    {
        public void SetTrigger(string trigger)
        {
            Console.WriteLine($"{gameObject.name}: {trigger}");
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAs : Attribute
    {
        /// <summary>
        /// oldName is dropped and Serialized.Read never looks at it, so JSON under an old name
        /// fills nothing; Unity also reads data saved under the old name.
        /// </summary>
        public FormerlySerializedAs(string oldName)
        {
        }
    }
}
