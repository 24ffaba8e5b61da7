/*
 * A spread shot that never flies itself. SetBullet splits its damage evenly among
 * childBulletsCount child bullets. Each child is spawned at this position with an angular offset
 * and given the same owner, team, distance and target. The shotgun object then recycles
 * immediately. CreatePool also pools the child prefab.
 */
using UnityEngine;

public class BulletShotgun : Bullet 
{
	public float spreadX = 2;
	public float spreadY = 2;
	public bool chaoticSpread = true;

	[Space(10)]
	public int childBulletsCount;
	public GameObject childBulletPrefab;

	int childBulletNum;
	float childBulletDamage;
	Quaternion childBulletDir;

	GameObject bullet;
	
	public override void SetBullet (int newPlayerId, int newTeamId, float newDamage, float newDistance = -1, int newTargetId = -1)
	{
		base.SetBullet (newPlayerId, newTeamId, newDamage, newDistance, newTargetId);
		
		// With 90 damage and 3 children, each child carries 30.
		childBulletDamage = damage/childBulletsCount;
		childBulletNum = 0;

		while(childBulletNum < childBulletsCount)
		{

			if(chaoticSpread)
			{
				// Because childBulletNum and childBulletsCount are both integers, their quotient
				// is 0 for every child, so each random offset lies within ±spreadX and ±spreadY
				// degrees.
				childBulletDir = Quaternion.Euler(
					Random.Range(-spreadX, spreadX) * (1 + childBulletNum/childBulletsCount), 
					Random.Range(-spreadY, spreadY) * (1 + childBulletNum/childBulletsCount), 
					0);
			}
			else
			{
				// The even fan rotates only around y: 5 children with spreadY 10 get −5, −2.5, 0,
				// 2.5 and 5 degrees.
				childBulletDir = Quaternion.Euler
					(0 , spreadY * (childBulletNum* 1f / (childBulletsCount* 1f - 1f) - 0.5f), 0);
			}
			
			bullet = childBulletPrefab.Spawn (myTransform.position, myTransform.rotation * childBulletDir);
			bullet.GetComponent<Bullet>().SetBullet(playerId, teamId, childBulletDamage, effectiveDistance, targetId);

			childBulletNum++;
		}

		gameObject.Recycle();
	}

	protected override void CreatePool()
	{
		base.CreatePool ();
		childBulletPrefab.CreatePool(1);
	}

	protected override void FindComponents ()
	{
		base.FindComponents ();
		myTransform = transform;	
	}
}
