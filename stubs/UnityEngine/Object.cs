// Stand-in for the Unity engine (not Unity): objects, components and their lifecycle, as the game's
// scripts rely on it. Driven frame by frame by Engine.Step, which the host (example/) calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        /// <summary>Destroys the object at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                Remap(component, map);
            if (copy.activeInHierarchy) GameObject.Activate(copy);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect && copy.transform is RectTransform copyRect)
            {
                copyRect.anchoredPosition = rect.anchoredPosition;
                copyRect.sizeDelta = rect.sizeDelta;
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                // The shallow copy carries every field, private and non-serialized ones too, where
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // initial values.
                var clone = (Component)component.ShallowCopy();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.ResetLifecycle();
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>Points references to parts of the original at the copy's parts; serialized
        /// lists and classes are copied, not shared.</summary>
        static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                 && type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(target, RemapValue(field.GetValue(target), map));
        }

        static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(RemapValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(RemapValue(item, map));
                    return listCopy;
            }
            var valueType = value.GetType();
            if (!valueType.IsClass || !Serializer.IsSerializable(valueType) || value is string || value is Delegate) return value;
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            Remap(copy, map);
            return copy;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
                .Where(type.IsInstanceOfType).ToArray();
            var result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        /// <summary>Prefabs registered with Resources are assets: never active, never updated.</summary>
        internal bool asset;

        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Also false for everything while Engine.loading is set, a condition that Unity's
        /// activeInHierarchy does not have.
        /// </summary>
        public bool activeInHierarchy => activeSelf && !destroyed && !asset && !Engine.loading
                                         && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            // Every new GameObject gets a RectTransform as its first component, where Unity gives
            // objects outside a UI a plain Transform.
            components.Add(new RectTransform { gameObject = this });
            all.Add(this);
        }

        public void SetActive(bool value)
        {
            // Unity throws a MissingReferenceException on a destroyed object; this stub throws
            // InvalidOperationException instead.
            if (destroyed) throw new InvalidOperationException($"The GameObject '{name}' has been destroyed");
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Activate(this);
            else if (was && !activeInHierarchy) Deactivate(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Serializer.Fill(component);
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.Wake();
            return component;
        }

        internal static void Activate(GameObject obj)
        {
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                if (obj.activeInHierarchy) behaviour.Wake();
            foreach (var child in obj.transform.children.ToList())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject obj)
        {
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                behaviour.Sleep();
            foreach (var child in obj.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        /// <summary>
        /// No OnDestroy message is sent here, while Unity calls OnDestroy on the scripts of a
        /// destroyed object that had awoken.
        /// </summary>
        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Deactivate(this);
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            transform.SetParent(null);
            foreach (var component in components) component.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent => _parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it calls neither OnEnable nor OnDisable, unlike Unity, where
        /// enabled is a property that does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private bool awoken, onEnableCalled;
        internal bool started;
        private List<Coroutine> routines = new List<Coroutine>();

        public MonoBehaviour() => all.Add(this);

        internal void ResetLifecycle()
        {
            awoken = onEnableCalled = started = false;
            routines = new List<Coroutine>();
            all.Add(this);
        }

        internal void Wake()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            if (enabled && !onEnableCalled && gameObject.activeInHierarchy) { onEnableCalled = true; Send("OnEnable"); }
        }

        internal void Sleep()
        {
            if (onEnableCalled) { onEnableCalled = false; Send("OnDisable"); }
            StopAllCoroutines();
        }

        /// <summary>Calls a message such as Update if the script has it; its exception is logged, as Unity does.</summary>
        internal object Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); type != typeof(MonoBehaviour) && method == null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{gameObject.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            routines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopAllCoroutines()
        {
            foreach (var routine in routines.ToList()) routine.Stop();
        }

        internal void StepCoroutines()
        {
            foreach (var routine in routines.ToList()) routine.Step();
        }

        internal void Remove(Coroutine routine) => routines.Remove(routine);
    }

    public class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private double wakeTime;
        private int yieldFrame;
        private bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Step()
        {
            if (!done && yieldFrame < Time.frameCount && Time.timeAsDouble >= wakeTime) Advance();
        }

        internal void Advance()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || done) { Stop(); return; }
            yieldFrame = Time.frameCount;
            // Any yielded value other than WaitForSeconds, a yielded Coroutine included, resumes
            // on the next frame, unlike Unity, which waits for the inner coroutine to finish.
            wakeTime = routine.Current is WaitForSeconds wait ? Time.timeAsDouble + wait.seconds - 0.0001 : 0;
        }

        internal void Stop()
        {
            done = true;
            owner.Remove(this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    /// <summary>Fills a new component's serialized fields as Unity's serializer does: lists and
    /// arrays empty, [Serializable] classes and Gradient new, strings empty.</summary>
    static class Serializer
    {
        internal static bool IsSerializable(Type type) => type.IsDefined(typeof(SerializableAttribute), false);

        internal static void Fill(object target)
        {
            for (var type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(target) != null || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) continue;
                    var fieldType = field.FieldType;
                    if (fieldType == typeof(string)) field.SetValue(target, "");
                    else if (fieldType.IsArray) field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)
                             || fieldType == typeof(Gradient)) field.SetValue(target, Activator.CreateInstance(fieldType));
                    else if (fieldType.IsClass && IsSerializable(fieldType) && !typeof(Object).IsAssignableFrom(fieldType)
                             && !typeof(Delegate).IsAssignableFrom(fieldType))
                    {
                        var value = Activator.CreateInstance(fieldType);
                        Fill(value);
                        field.SetValue(target, value);
                    }
                }
        }
    }
}
