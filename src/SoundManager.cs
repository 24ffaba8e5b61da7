/*
 * Lazily provides one shared SoundManager. The Instance getter returns the cached object if there
 * is one. Otherwise it searches the scene, and if nothing is found it instantiates the "Test"
 * prefab from Resources, takes its SoundManager and keeps that object across scene loads.
 * testMessage goes through Instance and only logs the message.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    

    private static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            if ( _instance == null )
            {
                _instance = (SoundManager)FindObjectOfType( typeof( SoundManager ) );

                if ( _instance == null )
                {
                    Debug.Log( "try to create" );
                    var container = Instantiate( Resources.Load<GameObject>( "Test" ) );
                    _instance = container.GetComponent<SoundManager>();
                    container.name = "(singleton) " + typeof( SoundManager ).ToString();

                    // Without this, the created object would be destroyed on the next scene load,
                    // leaving a dangling cache.
                    DontDestroyOnLoad( container );
                }

            }

            return _instance;

        }

    }


    public static void testMessage( string msg )
    {
        Instance.PlayMusicInternal( msg );
    }

    void PlayMusicInternal( string msg )
    {
        Debug.Log( msg );
    }

}
