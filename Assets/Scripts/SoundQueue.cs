/*
 * Queues requests to play an audio clip, each with a priority and a three-second lifetime, and
 * plays them one at a time. Add stores a request and falls back to The.gameLogic.audio when no
 * player is given. Each frame, once the last started source has stopped or is gone, Update drops
 * expired requests and starts the highest-priority one.
 */
using UnityEngine;
using System.Collections.Generic;

class QueueElement
{
    public AudioSource player;
    public AudioClip   clip;
    public int         priority;
    public float       expire;
}

class SoundQueue : MonoBehaviour
{
    private       List<QueueElement> queue = new List<QueueElement>();
    /// <summary>
    /// Seconds a request may wait; a request queued at Time.time 10.0 is dropped if still waiting
    /// after 13.0.
    /// </summary>
    const float Timeout = 3.0f;
    private AudioSource lastAudioSource;

    public void Add(SoundPool pool, AudioSource player, int priority)
    {
        Add(pool.GetRandomSound(), player, priority);
    }

    public void Add(AudioClip clip, AudioSource player, int priority)
    {
        if (player == null)
        {
            player = The.gameLogic.audio;
        }
        queue.Add(new QueueElement{
                player = player, priority = priority, clip = clip,
                expire = Timeout + Time.time});
    }

    void Update()
    {
        if (lastAudioSource == null || lastAudioSource.isPlaying == false)
        {
            queue.RemoveAll(x => x.expire < Time.time);
            // Ascending sort puts the highest priority last, so the loop below pops it first;
            // equal priorities have no fixed order.
            queue.Sort((x, y) => x.priority - y.priority);
            while (queue.Count > 0)
            {
                QueueElement elem = queue[queue.Count-1];
                queue.RemoveAt(queue.Count-1);
                // Requests whose player is null are discarded, and popping continues to the next
                // one.
                if (elem.player != null)
                {
                    lastAudioSource      = elem.player;
                    lastAudioSource.clip = elem.clip;
                    lastAudioSource.Play();
                    break;
                }
            }
        }
    }
}
