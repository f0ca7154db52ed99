// Stands in for UnityEngine.Screen, SystemInfo, QualitySettings, RenderSettings, the small enums (HideFlags, PrimitiveType, SendMessageOptions) and the script attributes.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Screen takes its size and dpi from Engine, SystemInfo reports fixed device figures,
    /// QualitySettings and RenderSettings hold static settings that Reset restores, and the rest
    /// are enums and marker attributes.
    /// </summary>
    public static class Screen
    {
        public static int width { get { return Engine.ScreenWidth; } }
        public static int height { get { return Engine.ScreenHeight; } }
        public static float dpi { get { return Engine.ScreenDpi; } }
        public static bool fullScreen;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unlike Unity's per-device id, this is a SHA-1 of the full Engine.PrefsFolder
                // path, so it changes with that folder.
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(System.IO.Path.GetFullPath(Engine.PrefsFolder)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string deviceName { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return "Stand-in OS 1.0"; } }
        public static string processorType { get { return "Stand-in CPU"; } }
        public static int processorCount { get { return 4; } }
        public static int systemMemorySize { get { return 2048; } }
        public static string graphicsDeviceName { get { return "Stand-in Graphics"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int graphicsPixelFillrate { get { return 2000; } }
    }

    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static readonly int[] levelLights = { 0, 0, 1, 2, 3, 4 };
        static int level = 3;

        public static int vSyncCount { get; set; }
        public static int pixelLightCount { get; set; }

        static QualitySettings() { Reset(); }

        public static int GetQualityLevel() { return level; }

        /// <summary>
        /// applyExpensiveChanges is ignored; only the level and its pixel light count change.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, levelNames.Length - 1);
            pixelLightCount = levelLights[level];
        }

        internal static void Reset()
        {
            level = 3;
            pixelLightCount = levelLights[level];
            vSyncCount = 1;
            RenderSettings.Reset();
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
        public static float fogStartDistance;
        public static float fogEndDistance;

        static RenderSettings() { Reset(); }

        internal static void Reset()
        {
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }

    [Flags]
    public enum HideFlags
    {
        DontSave = 52
    }

    public enum PrimitiveType
    {
        Quad
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }

        public string componentMenu { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }
}
