/*
 * Draws a centered 400 by 100 box on each GUI pass, showing "Connecting" with animated dots and
 * Photon's detailed connection state. Once the client is in a room, the component disables itself,
 * which stops further drawing. An assigned Skin replaces the global GUI.skin first, so the first
 * label takes customStyles[0] from whichever skin is active.
 */
using UnityEngine;

/// <summary>
/// Simple GUI for connecting. Will hide once connected to room.
/// </summary>
public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;
    private void OnGUI()
    {
        if ( Skin != null )
        {
            GUI.skin = Skin;
        }

        float width = 400;
        float height = 100;

        Rect area = new Rect( ( Screen.width - width ) / 2, ( Screen.height - height ) / 2, width, height );
        GUILayout.BeginArea( area, GUI.skin.box );

        GUILayout.Label( "Connecting" + GetConnectingDots(), GUI.skin.customStyles[0] );
        GUILayout.Label( "Status: " + PhotonNetwork.connectionStateDetailed );
        GUILayout.EndArea();

        if ( PhotonNetwork.inRoom )
        {
            this.enabled = false;
        }
    }

    private string GetConnectingDots()
    {
        string dots = string.Empty;
        // The dot count cycles from 0 to 3 at three steps per second; for example, at 1.0 s, 3 % 4
        // gives three dots, and at 1.5 s, 4.5 % 4 floors to none.
        int dotAmount = Mathf.FloorToInt( Time.timeSinceLevelLoad * 3 % 4 );

        for ( int i = 0; i < dotAmount; i++ )
        {
            dots += " .";
        }

        return dots;
    }
}
