// A set of interchangeable sounds (hits, shots): one is picked at random each time.
using System;
using UnityEngine;

[Serializable]
public class SoundPool
{
    public AudioClip[] sounds = new AudioClip[0];

    public AudioClip GetRandomSound()
    {
        return sounds.Length == 0 ? null : sounds[UnityEngine.Random.Range(0, sounds.Length)];
    }

    // Plays one of the sounds on the match's sound source.
    public void Play(Vector3 position)
    {
        AudioClip clip = GetRandomSound();
        if (clip != null && The.gameLogic != null && The.gameLogic.audio != null)
            The.gameLogic.audio.PlayOneShot(clip);
    }
}
