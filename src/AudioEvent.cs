/// <summary>
/// The sounds that AudioManager.PlayAudio maps to Wwise events.
/// </summary>
public enum AudioEvent
{
    playBoing,
    playCrunchyChomp,
    playMeatyChomp,
    playFootstep,
    stopFootstep,
    playLick,
    playWhoosh,
    playPunch
}
