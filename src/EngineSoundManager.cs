/*
 * Mutes the engine sound once at start when ObjectFinder.GetDemoMode() returns true.
 */
using UnityEngine;

public class EngineSoundManager : MonoBehaviour
{
    public AudioSource engineSound;

    private void Start()
    {
        if (ObjectFinder.GetDemoMode())
        {
            engineSound.mute = true;
        }
    }
}
