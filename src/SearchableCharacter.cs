/*
 * Describes a targetable unit (type, team, owner, power) and offers static queries over the shared
 * CharacterStats.searhableCharacters list. Each query walks the list, skips null entries (except
 * SetTeam), and matches either team id or player id depending on byTeam, sometimes also filtering
 * by type. All queries use the same static scratch fields, so they must not nest or run
 * concurrently, and GetSearchableCharacters hands back one reused list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SearchableCharacter : MonoBehaviour 
{
	public enum SearchableCharacterType
	{
		Default,
		Player,
		Drone,
		Vehicle,
		Boss,
		Base,
		Medic,
		Kamikaze,
		Building
	}

    public float playerControllerLookAngle;

	public Transform scTransform;
	public int scPower;
	public int scTeamId;
	public int scPlayerId;
	public int characterId;
	public bool isInvisible;
	public bool scIsKamikadze;
	public bool scIsPlayer;
	public bool scIsBase;
	public bool scIsBoss;
	public bool scIsMedic;
	public Bounds scBounds;
	public float targetPriority;

    /// <summary>
    /// Shared result list for GetSearchableCharacters, cleared at the start of every call.
    /// </summary>
    private static List<SearchableCharacter> scTemp = new List<SearchableCharacter>();
	public CharacterStats csCharacterStats;
	public SearchableCharacterType searchableCharacterType;
	private RadarArrow scRadarArrow;
	private static int counter, power, maxCount;
	private static SearchableCharacter sc;
	private static Vector2 counterV2;

	public void SetSearchableCharacter(Transform newTransform, int newPower, int newTeamId, int newPlayerId, int newCharacterId, SearchableCharacterType newSearchableCharacterType, CharacterStats newCs)
	{
		scPower = newPower;
		scTransform = newTransform;
		scTeamId = newTeamId;
		scPlayerId = newPlayerId;
		characterId = newCharacterId;
		csCharacterStats = newCs;
		searchableCharacterType = newSearchableCharacterType;
		// Copied from the collider once here; Bounds is a struct, so it does not follow the unit's
		// later movement.
		scBounds = GetComponent<Collider>().bounds;

		// Only sets the matching flag to true and never clears the others, so a second call with a
		// different type leaves the earlier flag set; Default, Drone, Vehicle and Building set no
		// flag.
		switch (searchableCharacterType)
		{
			case SearchableCharacterType.Player: scIsPlayer = true; break;
			case SearchableCharacterType.Boss: scIsBoss = true; break;
			case SearchableCharacterType.Base: scIsBase = true; break;
			case SearchableCharacterType.Medic: scIsMedic = true; break;
			case SearchableCharacterType.Kamikaze: scIsKamikadze = true; break;
		}
	}

    public RadarArrow ScRadarArrow
    {
        get { return scRadarArrow; }
        set { scRadarArrow = value; }
    }

    public bool IsInvisible
    {
        get { return isInvisible;   }
        set { isInvisible = value;  }
    }

    //----------------////----searchable stuff

    public static int CountSearchableCharacters(int id, bool byTeam)
    {
        counter = 0;
		maxCount = CharacterStats.searhableCharacters.Count;

        for (int i=0; i < maxCount; ++i)
        {
			sc = CharacterStats.searhableCharacters[i];

            // Units with zero power are not counted here, unlike in the Special and power
            // variants.
            if (sc != null && sc.scPower != 0)
            {
                if (byTeam)
                {
                    if (sc.scTeamId == id )
                    {
                        counter++;
                    }
                }
                else
                {
                    if (sc.scPlayerId == id)
                    {
                        counter++;
                    }
                } 
            }
        }

        return counter;
    }

	public static int CountSearchableCharactersPower(int id, bool byTeam)
	{
		power = 0;
		// Sums scPower across units of every type for the given team or player.
		maxCount = CharacterStats.searhableCharacters.Count;

		for (int i=0; i < maxCount; ++i)
		{
			sc = CharacterStats.searhableCharacters[i];

			if (sc != null)
			{
				if (byTeam)
				{
					if (sc.scTeamId == id )
					{
						power += sc.scPower;
					}
				}
				else
				{
					if (sc.scPlayerId == id)
					{
						power += sc.scPower;
					}
				}
			}
		}

		return power;
	}

	public static int CountSearchableCharactersPowerSpecial(int id, bool byTeam, SearchableCharacterType _searchableCharacterType)
	{
		power = 0;
		maxCount = CharacterStats.searhableCharacters.Count;

		for (int i=0; i < maxCount; ++i)
		{
			sc = CharacterStats.searhableCharacters[i];

			if (sc != null && sc.searchableCharacterType == _searchableCharacterType)
			{
				if (byTeam)
				{
					if (sc.scTeamId == id )
					{
						power += sc.scPower;
					}
				}
				else
				{
					if (sc.scPlayerId == id)
					{
						power += sc.scPower;
					}
				}
			}
		}

		return power;
	}

	public static int CountSearchableCharactersSpecial(int id, bool byTeam, SearchableCharacterType _searchableCharacterType)
	{
		counter = 0;
		maxCount = CharacterStats.searhableCharacters.Count;

		if (_searchableCharacterType == SearchableCharacterType.Boss)
		{
			// Logs before counting, so the printed counter is always 0.
			Debug.Log("counte " + counter + " player id " + id + " maxCount " + maxCount);
		}

		for (int i=0; i < maxCount; ++i)
		{
			sc = CharacterStats.searhableCharacters[i];

			if (sc != null && sc.searchableCharacterType == _searchableCharacterType)
			{
				if (byTeam)
				{
					if (sc.scTeamId == id )
					{
						counter++;
					}
				}
				else
				{
					if (sc.scPlayerId == id)
					{
						counter++;
					}
				}
			}
		}

		return counter;
	}

    /// <summary>
    /// Returns the count in x and the power sum in y as floats; for example, two matching drones
    /// with power 3 and 5 give (2, 8).
    /// </summary>
    public static Vector2 GetCountAndPower(int id, bool byTeam, SearchableCharacterType _searchableCharacterType)
    {
		counterV2 = Vector2.zero;
		maxCount = CharacterStats.searhableCharacters.Count;

		for (int i=0; i < maxCount; ++i)
        {
			sc = CharacterStats.searhableCharacters[i];

			if (sc != null && sc.searchableCharacterType == _searchableCharacterType)
            {
                if (byTeam)
                {
                    if (sc.scTeamId == id )
                    {
						counterV2.x++; //count
						counterV2.y += sc.scPower;  //power
                    }
                }
                else
                {
                    if (sc.scPlayerId == id)
                    {
						counterV2.x++;
						counterV2.y += sc.scPower;
                    }
                } 
            }
        }

		return counterV2;
    }

	public static List<SearchableCharacter> GetSearchableCharacters(int id, bool byTeam,  SearchableCharacterType _searchableCharacterType)
	{
		maxCount = CharacterStats.searhableCharacters.Count;
		// Clearing reuses the static list, so a list returned by an earlier call is emptied and
		// refilled; callers that keep results must copy them first.
		scTemp.Clear();

		for (int i=0; i < maxCount; ++i)
		{
			sc = CharacterStats.searhableCharacters[i];
			
			if (sc != null && sc.searchableCharacterType == _searchableCharacterType)
			{
				if (byTeam)
				{
					if (sc.scTeamId == id )
					{
						scTemp.Add(sc);
					}
				}
				else
				{
					if (sc.scPlayerId == id)
					{
						scTemp.Add(sc);
					}
				} 
			}
		}
		
		return scTemp;
	}

	public static void SetTeam(int playerId, int newTeamId)
	{
		maxCount = CharacterStats.searhableCharacters.Count;

		for (int i=0; i < maxCount; ++i)
		{
			sc = CharacterStats.searhableCharacters[i];
			
			// The given player's units are re-registered with the new team through NetworkAgent,
			// keeping their player id and passing 0 as the third argument; every other unit
			// rebuilds its health slider. Every entry must be non-null and carry the component its
			// branch fetches, or the lookup result is dereferenced as null.
			if (sc.scPlayerId == playerId)
			{
				NetworkAgent na = sc.GetComponent<NetworkAgent>();
				na.SetCharacter(na.PlayerId, newTeamId, 0);
			}
			else
			{
				CharacterStats cs = sc.GetComponent<CharacterStats>();
				cs.ReInitializeHealthSlider();
			}
		}
	}

    public static int CountPlayers()
    {
        counter = 0;
		maxCount = CharacterStats.searhableCharacters.Count;

		for (int i=0; i < maxCount; ++i)
        {
			sc = CharacterStats.searhableCharacters[i];

			// Counts by the scIsPlayer flag set in SetSearchableCharacter, not by
			// searchableCharacterType.
			if (sc != null && sc.scIsPlayer)
            {
                 counter++;
            }
        } 
        return counter;
    }

    public static int CountPlayersByTeam(int id)
    {
        counter = 0;
		maxCount = CharacterStats.searhableCharacters.Count;

		for (int i=0; i < maxCount; ++i)
        {
			sc = CharacterStats.searhableCharacters[i];

			if (sc != null && sc.scTeamId == id && sc.scIsPlayer)
            {
                counter++;
            }
        }
        return counter;
    }
}
