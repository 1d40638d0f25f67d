// Plain stand-in for the Unity engine, which cannot be had here: only the members that the plugin
// and the host's part call. There is no renderer: GUI draws are written to the console.
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StbImageSharp;
using UnityEngine.SceneManagement;

#pragma warning disable 660, 661
namespace UnityEngine
{
    /// <summary>
    /// Keeps every constructed object in a static list so FindObjectsOfTypeAll can list them.
    /// Destroy acts at once, unlike the engine, which defers it to the end of the frame: it
    /// detaches the object, destroys children and components first, then calls OnDestroy.
    /// </summary>
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        private bool destroyed;

        public Object()
        {
            live.Add(this);
        }

        public virtual string name { get; set; }

        private static bool Alive(Object obj) => (object)obj != null && !obj.destroyed;

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) => Alive(a) ? (object)a == b : !Alive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj.destroyed = true;
            live.Remove(obj);
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                foreach (Transform child in gameObject.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (Component component in gameObject.components.ToArray()) Destroy(component);
            }
            if (obj is Component destroyedComponent)
            {
                destroyedComponent.gameObject.components.Remove(destroyedComponent);
                if (destroyedComponent is MonoBehaviour) destroyedComponent.Call("OnDestroy");
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene { valid = this != null };

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour) component.Call("Awake");
            return component;
        }

        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray()) component.Call(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get { return gameObject.name; } }

        internal void Call(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(this, null);
        }

        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            T component = GetComponent<T>();
            return component != null || transform.parent == null ? component : transform.parent.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform node, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) return;
            found.AddRange(node.gameObject.components.OfType<T>());
            foreach (Transform child in node.children) Collect(child, includeInactive, found);
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform parent { get; private set; }

        public void SetParent(Transform value)
        {
            if (parent != null) parent.children.Remove(this);
            parent = value;
            if (value != null) value.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public sealed class Canvas : Behaviour { }

    public sealed class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Format and mipChain are ignored and no pixels are stored; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    // The values are the engine's, since the compiled plugin carries them as constants.
    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Clamp = 1 }
    public enum FilterMode { Bilinear = 1 }
    public enum ScaleMode { ScaleToFit = 2 }

    public static class ImageConversion
    {
        /// <summary>
        /// Decodes only to read width and height, keeps no pixels and ignores markNonReadable,
        /// whereas the engine loads the pixel data into the texture.
        /// </summary>
        public static bool LoadImage(Texture2D texture, byte[] data, bool markNonReadable)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                texture.width = image.Width;
                texture.height = image.Height;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public static class Time
    {
        public static float unscaledTime => (float)(System.DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds;
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(System.Type type) => Object.live.Where(type.IsInstanceOfType).ToArray();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The size changes at once and fullscreen is ignored; the engine applies the change at the
        /// end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Min(float a, float b) => a < b ? a : b;
    }

    public struct Rect
    {
        private readonly float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    public struct Color
    {
        /// <summary>
        /// Gives the default value with all channels zero, unlike the engine's white of (1, 1, 1,
        /// 1).
        /// </summary>
        public static Color white => new Color();
    }

    public static class GUI
    {
        public static int depth { get; set; }
        public static Color color { get; set; }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            System.Console.WriteLine("GUI.DrawTexture " + image.name + " " + position);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal bool valid;

        public bool IsValid() => valid;
    }
}
