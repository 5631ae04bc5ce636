using UnityEngine;

/// <summary>
/// Synchronizes two videos by starting them not at the same time, but syncing them up.
/// Easter egg.
/// </summary>
public class VideoSync : MonoBehaviour
{
    public AudioSource playingSource;
    public AudioSource toSetSource;

    private bool source1Ready;
    private bool source2Ready;

    void Start()
    {
    }

    void Update()
    {
        if (!source1Ready || !source2Ready)
        {
            if (playingSource.isPlaying)
            {
                source1Ready = true;
                playingSource.enabled = false;
            }

            if (toSetSource.isPlaying)
            {
                source2Ready = true;
                toSetSource.enabled = false;
            }

            if (source1Ready && source2Ready)
            {
                playingSource.enabled = true;
                toSetSource.enabled = true;
                toSetSource.time = playingSource.time;
            }
        }
    }
}
