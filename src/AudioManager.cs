/*
 * Routes game sound requests to Wwise. A single scene-wide instance holds the serialized events,
 * and callers such as Player and Enemy pass an AudioEvent value plus the GameObject the sound is
 * posted on.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField] AK.Wwise.Event playBoing;
    [SerializeField] AK.Wwise.Event playCrunchyChomp;
    [SerializeField] AK.Wwise.Event playMeatyChomp;
    [SerializeField] AK.Wwise.Event playFootstep;
    [SerializeField] AK.Wwise.Event stopFootstep;
    [SerializeField] AK.Wwise.Event playLick;
    [SerializeField] AK.Wwise.Event playWhoosh;
    [SerializeField] AK.Wwise.Event playPunch;


    public static AudioManager instance;

    /// <summary>
    /// Keeps the first AudioManager to wake as instance and destroys the whole GameObject of any
    /// later copy, so the static field points at that first one.
    /// </summary>
    void Awake()
    {
        if (instance == null) { 
            instance = this; 
        } else
        { 
            Destroy(gameObject); 
        }
    }

    public void PlayAudio(AudioEvent audioEvent, GameObject source)
    {
        AK.Wwise.Event Event = null;
        switch (audioEvent)
        {
            case AudioEvent.playBoing:
                Event = playBoing;
                break;
            case AudioEvent.playCrunchyChomp: 
                Event = playCrunchyChomp;
                break;
            case AudioEvent.playMeatyChomp:
                Event = playMeatyChomp;
                break;
            case AudioEvent.playFootstep:
                Event = playFootstep;
                break;
            case AudioEvent.stopFootstep:
                Event = stopFootstep;
                break;
            case AudioEvent.playLick:
                Event = playLick; 
                break;
            case AudioEvent.playWhoosh:
                Event = playWhoosh;
                break;
            case AudioEvent.playPunch:
                Event = playPunch;
                break;
        }
        // An AudioEvent value with no matching case leaves Event null, and the null-conditional
        // call then posts nothing.
        Event?.Post(source);
    }
}
