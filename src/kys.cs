using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays the assigned video with its audio routed through an AudioSource.
/// </summary>
public class kys : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public AudioSource audioSource;

    void Start()
    {
        // Set audio output mode to AudioSource
        videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

        // Enable the first audio track (index 0)
        videoPlayer.EnableAudioTrack(0, true);

        // Assign the AudioSource to the first track
        videoPlayer.SetTargetAudioSource(0, audioSource);

        // Play the video
        videoPlayer.Play();
    }
}
