/*
 * Runs a timed area dispenser. Every maxTickTime seconds until totalLifeTime has passed, it gives
 * health or primary ammo to each same-team searchable character within radius. It then destroys
 * itself by dealing 10000 explosive damage to its own CharacterStats. Awake caches the shared
 * character list and the NetworkAgent. The team and player ids are reread every tick, so ids set
 * after spawning still apply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dispencer : MonoBehaviour {
	public enum DispencerType{Health, Ammo};
	public DispencerType dispencerType;
    public float radius;
    public float totalLifeTime;
    public float maxTickTime;
    public float tickPower;
    private int myTeamId;
    private int myPlayerId;
    private Transform myTransform;
    private NetworkAgent networkAgent;

    private List<SearchableCharacter> searhableCharacters;
    private SearchableCharacter searchableCharacter;
    private WeaponManager weaponManager;
    private bool bonusRecieved;

    private void Start() {
        StartCoroutine(DispencerLifeTime());
    }

    IEnumerator DispencerLifeTime() {
        float lifeTime = 0;
        float tickTime = 0;

        while (lifeTime < totalLifeTime) {
            lifeTime += Time.deltaTime;
            tickTime += Time.deltaTime;
            yield return null;
            // The check runs after the frame's yield and needs tickTime to exceed maxTickTime.
            // With maxTickTime 1, the first tick comes on the first frame after 1 s has passed.
            if (tickTime > maxTickTime) {
                
                myTeamId = networkAgent.TeamId;
                myPlayerId = networkAgent.PlayerId;
                for (int i=0; i<searhableCharacters.Count; i++) {
                    searchableCharacter=searhableCharacters[i];
                    if (searchableCharacter.scTeamId == myTeamId && Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position) <= radius) {
                        bonusRecieved = false;
                        if (dispencerType==DispencerType.Health) {
							// Buildings are skipped for health.
							if (searchableCharacter.searchableCharacterType!=SearchableCharacter.SearchableCharacterType.Building) {
								bonusRecieved=searchableCharacter.csCharacterStats.TakeHealth(tickPower);
							}
                        } else if (dispencerType==DispencerType.Ammo) {
							// Only players receive ammo.
							if (searchableCharacter.scIsPlayer) {
								weaponManager = searchableCharacter.GetComponent<WeaponManager>();
								bonusRecieved=weaponManager.RecieveAmmo(WeaponManager.WeaponType.Primary, tickPower, false);
							}
                        }
                        // The owner earns a reward of 100 only when someone other than the owning
                        // player actually received a bonus.
                        if (bonusRecieved&&myPlayerId!=searchableCharacter.scPlayerId){
							networkAgent.SendRewardRPC(100);
						}
                    }
                }
                tickTime = 0;
            }
        }
        GetComponent<CharacterStats>().TakeDamage(Bullet.DamageType.Explosive, 10000, 1, transform.position, Vector3.zero, 0, 0, -777);
        yield break;
    }

    private void Awake() {
        networkAgent = GetComponent<NetworkAgent>();
        searhableCharacters= CharacterStats.searhableCharacters;
        myTransform = transform;
    }
}
