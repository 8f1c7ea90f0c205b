// A stand-in for the Unity engine: objects, GameObject, components, MonoBehaviour, prefabs and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // As in Unity, a destroyed object that is still used throws.
        internal void CheckAlive()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public static void Destroy(Object obj) => EngineLoop.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Object =>
            EngineLoop.ActiveObjects().SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        public static GameObject Instantiate(GameObject original, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = Copy(original, copies);
            foreach (KeyValuePair<object, object> pair in copies.ToList())
            {
                if (pair.Key is Component component && !(component is Transform)) CopyFields(component, (Component)pair.Value, copies);
            }
            if (parent != null) copy.transform.SetParent(parent, instantiateInWorldSpace);
            EngineLoop.ActivationChanged(copy, false, copy.activeInHierarchy);
            return copy;
        }

        /// <summary>
        /// Only a GameObject can be cloned here. For a component the cast gives null, and Copy then
        /// throws, while Unity clones the component's GameObject and returns the copy's matching
        /// component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Instantiate(original as GameObject, parent, worldPositionStays) as T;

        private static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            // The copy keeps the original's name here, while Unity names a clone with "(Clone)"
            // appended.
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActiveSilently(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType());
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                copies[component] = componentCopy;
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                Copy(original.transform.GetChild(i).gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // Copies the serialized fields (public or [SerializeField]; all of the stand-in's own), pointing references into the copied object to the copy.
        private static void CopyFields(Component original, Component copy, Dictionary<object, object> copies)
        {
            for (Type type = original.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField)) || type.Assembly == typeof(Object).Assembly;
                    if (serialized && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly) field.SetValue(copy, CopyValue(field.GetValue(original), copies));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value is Object && copies.TryGetValue(value, out object copy)) return copy;
            // Only lists are duplicated here. Arrays and plain serializable objects stay shared
            // with the original, while Unity gives the copy its own arrays and its own instances
            // of such classes.
            if (value is IList list && !(value is Array))
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) listCopy.Add(CopyValue(item, copies));
                return listCopy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        /// <summary>
        /// Unity's parameterless GameObject constructor names the object "New Game Object", not
        /// "GameObject".
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            CheckAlive();
            bool wasActive = activeInHierarchy;
            active = value;
            EngineLoop.ActivationChanged(this, wasActive, activeInHierarchy);
        }

        internal void SetActiveSilently(bool value) => active = value;

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy) EngineLoop.Awaken(component);
            return component;
        }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>()
        {
            CheckAlive();
            return gameObject.GetComponent<T>();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so switching it calls no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine, owner = this };
            EngineLoop.coroutines.Add(coroutine);
            EngineLoop.Resume(coroutine);
            return coroutine;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object here, while Unity's CreateInstance also calls the instance's
        /// Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal int frame;
        internal int fixedStep;
        internal float until;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }

    public class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here, while Unity keeps them in the attribute's min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
