/*
 * Checks, in an online match, that a fair hit leaves the local player connected, while a hit taken
 * after health was raised by writing the field directly disconnects him, returns him to the menu
 * and shows the disconnected notice there.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The health checksum of the local player, in an online match.
    public class IntegrityTests : OnlineTest
    {
        [Fact]
        public void HealthChangedBehindTheChecksumDisconnectsAtTheNextHitWhileFairHitsDoNot()
        {
            StartOnlineMatch();
            Press("RespawnButton", 5);
            CharacterStats stats = PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>();

            stats.TakeDamage(Bullet.DamageType.Ballistic, 10f, 1f, Vector3.zero, Vector3.zero);
            Assert.True(PhotonNetwork.connected && PhotonNetwork.inRoom);

            // Writing the field skips TakeDamage, so nothing else learns of the change before the
            // next hit.
            stats.currentHealth += 500f;
            stats.TakeDamage(Bullet.DamageType.Ballistic, 10f, 1f, Vector3.zero, Vector3.zero);

            Assert.False(PhotonNetwork.connected);
            RunUntilScene("menu");
            // The notice is checked only after the menu scene has loaded and run 50 frames.
            Engine.Step(50);
            Assert.True(Object.FindObjectOfType<MenuManager>().disconnectedNotificationScreen.ScreenActivated);
        }
    }
}
