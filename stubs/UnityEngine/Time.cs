// Stands in for UnityEngine.Time: simulated time advanced by the frame loop, never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        static float mTime, mDelta, mUnscaledTime, mLevelLoad, mScale = 1f;
        static int mFrames;

        public static float time { get { return mTime; } }
        public static float deltaTime { get { return mDelta; } }
        /// <summary>
        /// This is simulated time too, where Unity reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return mUnscaledTime; } }
        public static float timeSinceLevelLoad { get { return mTime - mLevelLoad; } }
        public static int frameCount { get { return mFrames; } }

        public static float timeScale
        {
            get { return mScale; }
            set { mScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float frame)
        {
            mFrames++;
            mUnscaledTime += frame;
            mDelta = frame * mScale;
            mTime += mDelta;
        }

        internal static void LevelLoaded() { mLevelLoad = mTime; }

        internal static void Reset()
        {
            mTime = mDelta = mUnscaledTime = mLevelLoad = 0f;
            mScale = 1f;
            mFrames = 0;
        }
    }
}
