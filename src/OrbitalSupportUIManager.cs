using UnityEngine;

/// <summary>
/// The orbital support screen (GameOrbitalSupportUI), opened by OrbitalSupportButtonHelper once its
/// cooldown is over. Each strike button calls CallStrike with its index in strikePrefabs: the strike
/// costs crystals, lands where the active player aims and restarts the support button's cooldown.
/// </summary>
public class OrbitalSupportUIManager : MonoBehaviour
{
    // Networked strike bullets (BulletAirStrike, BulletArtStrike) in Resources, spawned by name.
    public GameObject[] strikePrefabs;
    private int strikePrice = 1;
    private float strikeDistance = 10f;
    // The HUD button that opened this screen; its cooldown restarts with each strike.
    public OrbitalSupportButtonHelper supportButton;

    public void CallStrike(int strikeId)
    {
        GameManager gameManager = ObjectFinder.GetGameManager();
        GameObject player = PlayerSpawner.myActivePlayer;

        if (player == null)
        {
            return;
        }

        if (CurrencyExpManager.GetCurrencyCount() < strikePrice)
        {
            gameManager.ChangeMode(UIScreen.UIScreenType.GameMainUI);
            return;
        }

        CurrencyExpManager.ChangeCurrencyCount(-strikePrice);

        // Level with the player, toward where the player aims (the weapon platform follows the aim).
        Vector3 forward = player.GetComponent<ComponentFinder>().WeaponPlatformHorizontal().forward;
        forward.y = 0f;
        forward = forward.normalized;
        Vector3 position = player.transform.position + forward * strikeDistance;

        GameObject strike = PhotonNetwork.Instantiate(strikePrefabs[strikeId].name, position, Quaternion.LookRotation(forward), 0);
        NetworkAgent networkAgent = player.GetComponent<NetworkAgent>();
        strike.GetComponent<Bullet>().SetBullet(networkAgent.PlayerId, networkAgent.TeamId, 0, 0, -1);

        supportButton.ResetCooldown();

        gameManager.ChangeMode(UIScreen.UIScreenType.GameMainUI);
    }
}
