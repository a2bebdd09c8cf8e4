// Stand-in for the Unity engine: components on game objects, the screen, the cursor and the
// immediate-mode GUI. As the renderer's stand-in, GUI.Window and GUILayout.Button print what they draw.
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public class GameObject
    {
        private readonly List<MonoBehaviour> components = new();

        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            components.Add(component);
            // Only Awake runs here, while Unity also calls OnEnable when the object is active.
            Call(component, "Awake");
            return component;
        }

        public void SetActive(bool value)
        {
            // Deactivating calls no OnDisable in this stub, unlike Unity.
            bool enabling = value && !activeSelf;
            activeSelf = value;
            if (enabling) SendMessage("OnEnable");
        }

        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour component in components.ToArray()) Call(component, methodName);
        }

        private static void Call(MonoBehaviour component, string methodName)
        {
            // An object with no such method stays silent here, while Unity's SendMessage logs an
            // error when no component receives it.
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a);

    public enum TextureFormat { ARGB32 }

    // The renderer's texture: nothing here draws it, so it keeps nothing.
    public class Texture2D
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.Locked;
        public static bool visible;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Console.WriteLine($"window \"{text}\" at {clientRect.x},{clientRect.y} size {clientRect.width}x{clientRect.height}");
            func(id);
            return clientRect;
        }
    }

    public class GUILayoutOption
    {
        public float value;
    }

    public static class GUILayout
    {
        // The label of the button that the mouse clicks in the next frame.
        public static string clickedLabel;

        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption { value = width };
        public static GUILayoutOption Height(float height) => new GUILayoutOption { value = height };

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Console.WriteLine($"button \"{text}\" size {string.Join("x", options.Select(option => option.value))}");
            if (text != clickedLabel) return false;
            clickedLabel = null;
            return true;
        }
    }
}
