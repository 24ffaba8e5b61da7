/*
 * Collects the settings for hosting a multiplayer room and passes them to
 * NetworkLauncher.CreateRoom. Start restores the saved name and password from PlayerPrefs, fills
 * the map, mode and difficulty dropdowns, and sizes the player-count slider. The change handlers
 * then copy each text, dropdown index or slider value into private fields. Dropdown indices are
 * used directly as indices into multiplayerScenes, availableGameModes and availableDifficulties,
 * so each list must keep the same order as its dropdown. The selected game mode sets the slider
 * maximum and whether difficulty can be chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerUIServerCreate : MonoBehaviour
{
    // Options
    public InputField serverNameInputField;
    public InputField serverPasswordInputField;
    public Slider playerCountSlider;
    public Text playerCountText;
    public Dropdown serverMapDropdown;
    public Dropdown serverModeDropdown;
    public Dropdown serverDifficultyDropdown;

    /// <summary>
    /// PlayerPrefs keys under which the name and password are kept between sessions. Each is
    /// rewritten every time editing of its field ends.
    /// </summary>
    private static string serverNamePrefKey = "ServerName";
    private static string serverPasswordPrefKey = "ServerPassword";

    [SerializeField] private string serverName;
    [SerializeField] private string serverPassword;
    [SerializeField] private int serverMapSelectedId;
    [SerializeField] private int serverModeSelectedId;
    [SerializeField] private int serverDifficultySelectedId;
    [SerializeField] private int playerCount;

    [SerializeField] private int sceneName;
    public SceneData[] multiplayerScenes;

    /// <summary>
    /// Filled in Start in the same order as the mode and difficulty dropdown options, so a dropdown
    /// value maps straight to an entry here.
    /// </summary>
    private List<PlayerSpawner.GameMode> availableGameModes = new List<PlayerSpawner.GameMode>();
    private List<PlayerSpawner.Difficulty> availableDifficulties = new List<PlayerSpawner.Difficulty>();

    /// <summary>
    /// Both are set by CheckGameModeLimitations from the selected mode's GameModeData, and
    /// CreateRoom reads difficultyDependable.
    /// </summary>
    int maxPlayerCount = 0;
    bool difficultyDependable = false;

    NetworkLauncher networkLauncher;
    /// <summary>
    /// Shared scratch list for the mode and difficulty option labels, cleared before each use.
    /// </summary>
    List<string> options = new List<string>();


    private void Start()
    {
        if (serverNameInputField != null)
        {
            if (PlayerPrefs.HasKey(serverNamePrefKey))
            {
                serverName = PlayerPrefs.GetString(serverNamePrefKey);
                serverNameInputField.text = serverName;
            }

            InputField.SubmitEvent submitEvent = new InputField.SubmitEvent();
            submitEvent.AddListener(SetServerName);
            // Assigning a new SubmitEvent replaces any onEndEdit listeners the field already had,
            // leaving SetServerName as the only one.
            serverNameInputField.onEndEdit = submitEvent;
        }

        if (serverPasswordInputField != null)
        {
            if (PlayerPrefs.HasKey(serverPasswordPrefKey))
            {
                serverPassword = PlayerPrefs.GetString(serverPasswordPrefKey);
                serverPasswordInputField.text = serverPassword;
            }

            InputField.SubmitEvent passwordSubmitEvent = new InputField.SubmitEvent();
            passwordSubmitEvent.AddListener(SetServerPassword);
            serverPasswordInputField.onEndEdit = passwordSubmitEvent;
        }

        if (serverMapDropdown != null)
        {
            serverMapSelectedId = 0;

            // This local list hides the options field. It holds one translated label per scene, so
            // option i stands for multiplayerScenes[i].
            List<string> options = new List<string>();
            for (int i = 0; i < multiplayerScenes.Length; i++)
            {
                options.Add(LocalisationManager.Translate(multiplayerScenes[i].sceneTitle));
            }

            serverMapDropdown.AddOptions(options);
            serverMapDropdown.value = serverMapSelectedId;
            // The caption is copied from the selected option's text, keeping the closed dropdown
            // in step with its value.
            serverMapDropdown.captionText.text = serverMapDropdown.options[serverMapSelectedId].text;
        }

        if (serverModeDropdown != null)
        {
            serverModeSelectedId = 0;
            availableGameModes.Clear();
            options.Clear();

            // Create Available Game Mode List
            PlayerSpawner.GameMode modeCoopAssault = PlayerSpawner.GameMode.CoopAssault;
            availableGameModes.Add(modeCoopAssault);
            options.Add(SceneLoader.GetGameModeTitle(modeCoopAssault));

            PlayerSpawner.GameMode modeTeamAssault = PlayerSpawner.GameMode.TeamAssault;
            availableGameModes.Add(modeTeamAssault);
            options.Add(SceneLoader.GetGameModeTitle(modeTeamAssault));

            PlayerSpawner.GameMode modeDeathMatch = PlayerSpawner.GameMode.Deathmatch;
            availableGameModes.Add(modeDeathMatch);
            options.Add(SceneLoader.GetGameModeTitle(modeDeathMatch));

            PlayerSpawner.GameMode modeTeamDeathmatch = PlayerSpawner.GameMode.TeamDeathmatch;
            availableGameModes.Add(modeTeamDeathmatch);
            options.Add(SceneLoader.GetGameModeTitle(modeTeamDeathmatch));

            PlayerSpawner.GameMode modeDefence = PlayerSpawner.GameMode.Defence;
            availableGameModes.Add(modeDefence);
            options.Add(SceneLoader.GetGameModeTitle(modeDefence));


            // Five modes in the order added, so a value of 2 selects Deathmatch.
            serverModeDropdown.AddOptions(options);
            serverModeDropdown.value = serverModeSelectedId;
            serverModeDropdown.captionText.text = serverModeDropdown.options[serverModeSelectedId].text;
        }

        if (serverDifficultyDropdown != null)
        {
            serverDifficultySelectedId = 0;
            availableDifficulties.Clear();
            options.Clear();

            // Create Available Difficulty Mode list
            PlayerSpawner.Difficulty modeEasy = PlayerSpawner.Difficulty.Easy;
            availableDifficulties.Add(modeEasy);
            options.Add(SceneLoader.GetDifficultyTitle(modeEasy));

            PlayerSpawner.Difficulty modeMedium = PlayerSpawner.Difficulty.Medium;
            availableDifficulties.Add(modeMedium);
            options.Add(SceneLoader.GetDifficultyTitle(modeMedium));

            PlayerSpawner.Difficulty modeHard = PlayerSpawner.Difficulty.Hard;
            availableDifficulties.Add(modeHard);
            options.Add(SceneLoader.GetDifficultyTitle(modeHard));

            // Index 0 is Easy, 1 is Medium and 2 is Hard.
            serverDifficultyDropdown.AddOptions(options);
            serverDifficultyDropdown.value = serverDifficultySelectedId;
            serverDifficultyDropdown.captionText.text = serverDifficultyDropdown.options[serverDifficultySelectedId].text;
        }

        if (playerCountSlider != null)
        {
            // Must run after the mode list is filled, because it reads availableGameModes[0] and
            // sets the slider maximum before the starting value is chosen.
            CheckGameModeLimitations();
            // Integer division halves the mode's maximum, rounding down: a maximum of 8 starts at
            // 4, and a maximum of 5 starts at 2.
            playerCountSlider.value = maxPlayerCount / 2;
            playerCount = maxPlayerCount / 2;
        }

        // Looked up once here, and CreateRoom relies on it.
        networkLauncher = FindObjectOfType<NetworkLauncher>();
    }

    // On Change value functions
    public void SetServerName(string value)
    {
        serverName = value;
        PlayerPrefs.SetString(serverNamePrefKey, serverName);

        Debug.Log("Set server name: " + value);
    }

    public void SetServerPassword(string value)
    {
        serverPassword = value;
        PlayerPrefs.SetString(serverPasswordPrefKey, serverPassword);

        // Unlike the name, the password value itself is not logged.
        Debug.Log("Set server password");
    }

    public void ServerMapDropdownValChange()
    {
        serverMapSelectedId = serverMapDropdown.value;
    }

    public void ServerModeDropdownValChange()
    {
        // A new mode may lower the player limit or change whether difficulty applies, so the
        // limits are recomputed.
        serverModeSelectedId = serverModeDropdown.value;

        CheckGameModeLimitations();
    }
    
    public void ServerDifficultyDropdownValChange()
    {
        serverDifficultySelectedId = serverDifficultyDropdown.value;
    }

    private void CheckDifficultiDropdownVis()
    {

    }

    public void ServerPlayerCountChange()
    {
        playerCountText.text = playerCountSlider.value.ToString();
        // The cast truncates any fractional slider value, so 3.7 becomes 3.
        playerCount = (int)playerCountSlider.value;
    }

    private void CheckGameModeLimitations()
    {
        // serverModeSelectedId must be a valid index into availableGameModes.
        PlayerSpawner.GameMode selectedMode = availableGameModes[serverModeSelectedId];
        GameModeData selectedGameModeData = SceneLoader.GetGameModeData(selectedMode);

        maxPlayerCount = selectedGameModeData.maxPlayers;
        difficultyDependable = selectedGameModeData.difficultyDependent;

        playerCountSlider.maxValue = maxPlayerCount;
        // This only clamps downward. With the slider at 10 and a new maximum of 8, it becomes 8,
        // while a larger maximum keeps the current value.
        if (playerCountSlider.value > maxPlayerCount) playerCountSlider.value = maxPlayerCount;

        // Difficulty can be selected only for modes whose data marks them as difficulty-dependent.
        serverDifficultyDropdown.interactable = difficultyDependable;
    }

    public void CreateRoom()
    {
        SceneData selectedSceneData = multiplayerScenes[serverMapSelectedId];
        // This local string hides the int sceneName field.
        string sceneName = SceneLoader.GetSceneId(selectedSceneData);

        PlayerSpawner.GameMode selectedGameMode = availableGameModes[serverModeSelectedId];
        // Mode and difficulty are sent as their enum integer values in text form.
        string gameModeStr = ((int)selectedGameMode).ToString();

        PlayerSpawner.Difficulty selectedDifficultyMode = availableDifficulties[serverDifficultySelectedId];
        string diffModeStr = ((int)selectedDifficultyMode).ToString();
        // When the mode ignores difficulty, the chosen difficulty is replaced by the fixed string
        // "3".
        if (!difficultyDependable) diffModeStr = "3";

        networkLauncher.CreateRoom(playerCount, serverPassword, serverName, sceneName, gameModeStr, diffModeStr);
    }
}
