// Stands in for the Unity engine: objects, game objects, components and the start-up attribute.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        /// <summary>Destroys a texture, or takes a game object out of the scene.</summary>
        public static void Destroy(Object obj) => obj?.DestroyNow();

        internal virtual void DestroyNow() => destroyed = true;

        public static T FindFirstObjectByType<T>() where T : Object =>
            SceneManager.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault(c => !c.destroyed);

        /// <summary>As in Unity, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        static bool Alive(Object o) => o is not null && !o.destroyed;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string name;

        /// <summary>A new game object joins the active scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            SceneManager.objects.Add(this);
        }

        /// <summary>The component's Awake runs at once, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Message(component, "Awake");
            return component;
        }

        internal override void DestroyNow()
        {
            SceneManager.objects.Remove(this);
            foreach (var component in components)
            {
                Message(component, "OnDestroy");
                component.destroyed = true;
            }
            base.DestroyNow();
        }

        /// <summary>Calls a message method such as OnGUI by name, as the engine does, if the type has it.</summary>
        internal static void Message(Component component, string method) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public enum RuntimeInitializeLoadType { BeforeSceneLoad, AfterSceneLoad }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : System.Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
        public RuntimeInitializeLoadType loadType { get; }
    }
}
