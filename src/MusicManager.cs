/*
 * Cross-fades between a regular and an intense music track. The static SwitchMusicMode goes
 * through a lazily found scene instance. ChangeTrack fades the incoming source up over 3 s, then
 * the outgoing one down over another 3 s, and finally disables the outgoing source. The volumes
 * set in the inspector and read in Awake are the levels each track fades to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    public AudioSource regularMusic;
    public AudioSource intenceMusic;


    private float mixTime = 3f;
    private static MusicManager _instance;
    private float startVolRegular;
    private float startVolIntence;
    private bool modeIntence;
    private float pauseEndTime;
    private float pauseStartTime;
    private AudioSource audio1;
    private AudioSource audio2;
    private float volume1;
    private float volume2;

    public static MusicManager instance
    {
        get
        {

            if (_instance == null)
            {
                // Looked up once, then cached for later calls.
                _instance = (MusicManager)FindObjectOfType(typeof(MusicManager));
            }
            return _instance;
        }
    }

    void Awake()
    {
        modeIntence = false;

        // These starting volumes are the full levels used as fade targets.
        startVolRegular = regularMusic.volume;
        startVolIntence = intenceMusic.volume;

        regularMusic.enabled = true;
        intenceMusic.enabled = false;
    }

    public void SwitchMusicModeInstance(bool _intence)
    {
        // Asking for the current mode does nothing, so no fade is started.
        if (modeIntence == _intence)
            return;

        StartCoroutine(ChangeTrack(!modeIntence));
    }

    IEnumerator ChangeTrack(bool intence)
    {
        modeIntence = intence;

        // audio1 is the outgoing track and audio2 the incoming one.
        audio1 = (!intence) ? intenceMusic : regularMusic;
        audio2 = (!intence) ? regularMusic : intenceMusic;
        volume1 = (!intence) ? startVolIntence : startVolRegular;
        volume2 = (!intence) ? startVolRegular : startVolIntence;

        audio1.volume = volume1;
        audio2.volume = 0;
        audio1.enabled = true;
        audio2.enabled = true;


        // Real time is used so the fade still runs when the time scale is zero.
        pauseEndTime = Time.realtimeSinceStartup + mixTime;

        pauseStartTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= pauseEndTime)
        {
            // At 1.5 s into the 3 s fade, the incoming track is at half its full volume.
            audio2.volume = volume2 * ((Time.realtimeSinceStartup - pauseStartTime) / mixTime);



            yield return null;
        }

        pauseEndTime = Time.realtimeSinceStartup + mixTime;

        while (Time.realtimeSinceStartup <= pauseEndTime)
        {
            // Only after the fade-in ends does the outgoing track ramp from its full volume down
            // to zero.
            audio1.volume = volume1 * ((pauseEndTime - Time.realtimeSinceStartup) / mixTime);
            yield return null;
        }

        audio1.enabled = false;

        yield break;
    }

    public static void SwitchMusicMode(bool _intence)
    {
        instance.SwitchMusicModeInstance(_intence);
    }
}
