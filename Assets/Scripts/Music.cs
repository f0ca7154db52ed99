// The game's music: one track at a time on a source that lives across scenes; a track played for
// a moment (a level-up jingle) can hand back to the one before.
using UnityEngine;

public static class Music
{
    private static AudioSource source;
    private static MusicTrackKind current = MusicTrackKind.None;
    private static MusicTrackKind previous = MusicTrackKind.None;
    private static bool currentLoops = true;
    private static bool previousLoops = true;
    private static float volume = 1f;

    public static void Play(MusicTrackKind track, bool loop = true)
    {
        if (track == current && Source().isPlaying)
            return;
        previous = current;
        previousLoops = currentLoops;
        current = track;
        currentLoops = loop;
        AudioSource s = Source();
        s.clip = Resources.Load("Music/" + track, typeof(AudioClip)) as AudioClip;
        s.loop = loop;
        s.volume = volume;
        s.Play();
    }

    public static void RestorePrevious()
    {
        if (previous != MusicTrackKind.None)
            Play(previous, previousLoops);
    }

    public static void SetVolume(float value)
    {
        volume = value;
        Source().volume = value;
    }

    private static AudioSource Source()
    {
        if (source == null)
        {
            GameObject go = new GameObject("Music");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
        }
        return source;
    }
}
