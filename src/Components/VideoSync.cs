using UnityEngine;

/// <summary>
/// Synchronizes two videos by starting them not at the same time, but syncing them up.
/// Easter egg.
/// </summary>
public class VideoSync : MonoBehaviour
{
    public AudioSource playingSource;
    public AudioSource toSetSource;

    private bool playingSourceReady;
    private bool toSetSourceReady;

    void Start()
    {
    }

    void Update()
    {
        // A source is disabled the frame it is seen playing; once both have started, both are
        // enabled again and the second jumps to the first's time. After that this block never runs
        // again.
        if (!playingSourceReady || !toSetSourceReady)
        {
            if (playingSource.isPlaying)
            {
                playingSourceReady = true;
                playingSource.enabled = false;
            }

            if (toSetSource.isPlaying)
            {
                toSetSourceReady = true;
                toSetSource.enabled = false;
            }

            if (playingSourceReady && toSetSourceReady)
            {
                playingSource.enabled = true;
                toSetSource.enabled = true;
                toSetSource.time = playingSource.time;
            }
        }
    }
}
