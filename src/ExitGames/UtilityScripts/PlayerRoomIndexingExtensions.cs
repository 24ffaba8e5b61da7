/*
 * Extension that lets a PhotonPlayer ask the scene's PlayerRoomIndexing instance for its room
 * index.
 */
using Photon;
using UnityEngine;

namespace ExitGames.UtilityScripts {
    public static class PlayerRoomIndexingExtensions {
        public static int GetRoomIndex( this PhotonPlayer player ) {
            // If the component is absent, this logs an error and returns -1 instead of throwing.
            if ( PlayerRoomIndexing.instance == null ) {
                Debug.LogError( @"Missing PlayerRoomIndexing Component in Scene" );
                return -1;
            }

            return PlayerRoomIndexing.instance.GetRoomIndex( player );
        }
    }
}
