// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform. Only the members the game's scripts call; the Host loop drives their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return this.objectName; }
            set { this.objectName = value; }
        }

        // Unity's "fake null": a destroyed object tests false.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Host.Clone(original);
        }

        public static void Destroy(Object o)
        {
            Host.DestroyLater(o);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects.ToList())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T found)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            this.transform.gameObject = this;
            this.components.Add(this.transform);
            Host.objects.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                this.AddComponent(type);
            }
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return this.active; }
        }

        public bool activeInHierarchy
        {
            get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (this.active != value)
            {
                this.active = value;
                Host.SyncEnabled(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in this.components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Host.ApplySerializerDefaults(c);
            this.components.Add(c);
            if (c is Behaviour b)
            {
                Host.behaviours.Add(b);
            }
            return c;
        }

        // Delivers an engine message, such as OnMouseUpAsButton or OnTriggerEnter2D, to every
        // behaviour of this object that has a method of that name.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in this.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    Host.Message(mb, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public override string name
        {
            get { return this.gameObject.name; }
            set { this.gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledState;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Host.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.AddInvoke(this, methodName, time, repeatRate);
        }

        /// <summary>
        /// StartCoroutine returns nothing in this stub, unlike Unity's, which returns a Coroutine.
        /// The named method is called through Host.Message, and its result is cast to IEnumerator.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            Host.StartCoroutine(this, (IEnumerator)Host.Message(this, methodName, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return this.parentTransform; }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // The loop walks a copy of the child list, so children reparented during it are still
            // visited. Unity's enumerator reads the live children by index instead.
            return this.children.ToList().GetEnumerator();
        }

        // Keeps the world position and rotation, as Unity's SetParent does.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = this.position;
            Quaternion worldRotation = this.rotation;
            this.SetParentLocal(newParent);
            this.position = worldPosition;
            // localScale is left as it was, so under a scaled parent the world scale changes.
            // Unity's SetParent also adjusts localScale so that the world scale is kept.
            this.rotation = worldRotation;
        }

        internal void SetParentLocal(Transform newParent)
        {
            this.parentTransform?.children.Remove(this);
            this.parentTransform = newParent;
            newParent?.children.Add(this);
            Host.SyncEnabled(this.gameObject);
        }

        public Vector3 position
        {
            get
            {
                if (this.parentTransform == null)
                {
                    return this.localPosition;
                }
                return this.parentTransform.position + this.parentTransform.rotation * Vector3.Scale(this.parentTransform.lossyScale, this.localPosition);
            }
            set
            {
                if (this.parentTransform == null)
                {
                    this.localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(this.parentTransform.rotation) * (value - this.parentTransform.position);
                Vector3 scale = this.parentTransform.lossyScale;
                this.localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        internal Vector3 lossyScale
        {
            get { return this.parentTransform == null ? this.localScale : Vector3.Scale(this.parentTransform.lossyScale, this.localScale); }
        }

        public Quaternion rotation
        {
            get { return this.parentTransform == null ? this.localRotation : this.parentTransform.rotation * this.localRotation; }
            set { this.localRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return this.rotation.eulerAngles; }
            set { this.rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return this.localRotation.eulerAngles; }
            set { this.localRotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// worldUp must always be passed here, unlike Unity, where it defaults to Vector3.up.
        /// </summary>
        public void LookAt(Transform target, Vector3 worldUp)
        {
            this.rotation = Quaternion.LookRotation(target.position - this.position, worldUp);
        }

        public void Rotate(Vector3 eulers)
        {
            this.localRotation = this.localRotation * Quaternion.Euler(eulers);
        }
    }

    /// <summary>
    /// This class adds nothing to Transform here, unlike Unity's RectTransform, which has anchors,
    /// pivot and size.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
