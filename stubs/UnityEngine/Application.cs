// Stands in for UnityEngine.Application, RuntimePlatform, NetworkReachability and SystemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get { return Engine.Platform; } }
        /// <summary>
        /// Always false in this stub, even where Unity would report true for a game running inside
        /// the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always true in this stub, whereas Unity gives false in the Editor while it is not in
        /// play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return Engine.Language; } }
        public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        public static string loadedLevelName { get { return Engine.loadedLevelName; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Engine.PrefsFolder.TrimEnd('/', '\\') + "-data";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
        public static bool CanStreamedLevelBeLoaded(string name) { return Engine.HasScene(name); }

        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// This stub only logs the script, whereas Unity's web player runs it as JavaScript in the
        /// page that hosts the player.
        /// </summary>
        public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }

        // Nothing is rendered: the shot is a blank (black) PNG of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            int w = Screen.width, h = Screen.height;
            var rows = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(rows, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, w);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 2;
            string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            Directory.CreateDirectory(dir);
            using (var file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                WriteChunk(file, "IHDR", header);
                WriteChunk(file, "IDAT", rows.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        private static void WriteChunk(Stream file, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            var word = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            file.Write(word, 0, 4);
            file.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
            file.Write(word, 0, 4);
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            runInBackground = false;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English
    }
}
