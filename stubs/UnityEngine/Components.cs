// Stand-in for Unity's built-in components (Animator as a parameter store, 2D physics, sprites,
// UI, TextMeshPro's TMP_Text, EventSystem), UnityEvent, WaitForSeconds and the attributes the
// scripts use. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Parameters only; there is no state machine. A trigger reads true through GetBool.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value)
        {
            this.parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return this.parameters.TryGetValue(name, out object value) && value is bool b && b;
        }

        public void SetInteger(string name, int value)
        {
            this.parameters[name] = value;
        }

        public int GetInteger(string name)
        {
            return this.parameters.TryGetValue(name, out object value) && value is int i ? i : 0;
        }

        public void SetTrigger(string name)
        {
            // The value stays true until SetBool sets it to false, because nothing consumes it; in
            // Unity, a trigger resets once a transition uses it.
            this.parameters[name] = true;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class TargetJoint2D : Behaviour
    {
        public Vector2 target;
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in this.listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1f;

        public RectTransform rectTransform
        {
            get { return this.transform as RectTransform; }
        }
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only records the object; the real EventSystem also sends deselect and select events
            // to the old and new objects.
            this.currentSelectedGameObject = selected;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts import this namespace but call nothing in it.
    public static class SceneManager
    {
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}
