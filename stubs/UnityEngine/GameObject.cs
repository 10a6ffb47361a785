// Stands in for the Unity engine: GameObject, Component and Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; private set; }

        // A prefab is an asset: it and its children never run, only their copies do.
        public GameObject(string name, bool prefab, params Type[] componentTypes)
        {
            this.name = name;
            isPrefab = prefab;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            PlayerLoop.objects.Add(this);
            foreach (Type t in componentTypes.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public GameObject(string name = "GameObject", params Type[] componentTypes) : this(name, false, componentTypes) { }

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            RefreshTree();
        }

        // Awake, OnEnable and OnDisable follow the hierarchy's active state; deactivation ends coroutines.
        internal void RefreshTree()
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                if (!activeInHierarchy) b.StopAllCoroutines();
                PlayerLoop.Refresh(b);
            }
            foreach (Transform child in transform) child.gameObject.RefreshTree();
        }

        /// <summary>
        /// An undefined tag simply compares unequal here, whereas Unity reports it as an error.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(r.type) is null) AddComponent(r.type);
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            // Unity's serializer leaves public arrays and lists empty, not null.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) == null && (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))))
                {
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                }
            }
            components.Add(c);
            if (c is MonoBehaviour b) PlayerLoop.Refresh(b);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !(c as Object).destroyed);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// This walk also returns components on inactive objects, which Unity's default
        /// GetComponentInParent skips.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy) found.AddRange(GetComponents<T>());
            foreach (Transform child in transform) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal virtual void ResetInstance() => destroyed = false;

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b) PlayerLoop.Refresh(b);
            }
        }
    }
}
