/*
 * At Start, logs every AudioListener in the scene. Each listener's GameObject is passed as the log
 * context, so the message points at it.
 */
using UnityEngine;


[System.Serializable]
public class Findlisteners : MonoBehaviour {
    // Find some listeners
    public virtual void Start() {
        var listenerArray = ( AudioListener[] )FindObjectsOfType( typeof(AudioListener) );
        for ( var i = 0; i < listenerArray.Length; i++ )
            Debug.Log( "Found: " + listenerArray[ i ].gameObject, listenerArray[ i ].gameObject );
    }

    public virtual void Main() {}
}
