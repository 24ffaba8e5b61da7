/*
 * Plain data holder for one game mode's settings, filled by the constructor, which copies each
 * argument into the matching public field.
 */
using UnityEngine;

public class GameModeData
{
    public int id;
    public int maxPlayers;
    public int singlePlayerRespawnCount;
    public float respawnCooldown;
    public string translatedName;
    public bool difficultyDependent;
    public bool teamBasedGameMode;
    public bool individulaBasedGameMode;
    public bool pvpGameMode;

    /// <summary>
    /// The team-based, individual-based and PvP flags are stored as independent booleans, and the
    /// constructor does not check them against each other or against maxPlayers.
    /// </summary>
    public GameModeData(int _id, int _maxPlayers, int _singlePlayerRespawnCount, float _respawnCooldown, string _translatedName, bool _difficultyDependent,
                        bool _teamBasedGameMode, bool _individualBasedGameMode, bool _pvpGameMode)
    {
        id                      = _id;
        translatedName          = _translatedName;
        maxPlayers              = _maxPlayers;
        singlePlayerRespawnCount = _singlePlayerRespawnCount;
        respawnCooldown         = _respawnCooldown;

        difficultyDependent     = _difficultyDependent;
        teamBasedGameMode       = _teamBasedGameMode;
        individulaBasedGameMode = _individualBasedGameMode;
        pvpGameMode             = _pvpGameMode;
    }
}
