/*
 * Loads player settings from PlayerPrefs into static fields that other code reads, copies them
 * into whichever UI widgets are assigned, and applies graphics, audio and region choices. Awake
 * fills the widgets, then sets up the region dropdown and the graphics level, and applies the
 * mixer volumes one frame later. Each Set* method is a widget callback: it reads its widget, saves
 * the value at once, then applies it or raises its static event. Each event fires only when
 * something is subscribed. A region choice is stored as a manual region token, which is cleared
 * whenever the pick matches the best automatic region.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SettingsManager : MonoBehaviour
{
    public GameObject graphicsDropdownGo;
    public Dropdown regionDropdown;
    public Slider volumeSoundsSlider;
    public Slider volumeMusicSlider;
    public Slider lookSensitivitySlider;
    public Toggle autoAimToggle;
    public Toggle autoFireToggle;
    public Toggle staticJoystickToggle;

    [Space(10f)] public AudioMixer masterMixer;
    private Dropdown graphicsDropdown;
    private GraphicsSettingsHelper gsh;

    /// <summary>
    /// These are static so settings can be read without a reference to this component. Awake
    /// overwrites the ones that have a saved pref.
    /// </summary>
    public static bool enableAutoAim = true;
    public static bool enableAutoFire = true;

    public static bool enableSounds = true;
    public static bool enableMusic = true;
    /// <summary>
    /// enableClicks is set only in Awake, where it copies enableSounds before the mixer volumes are
    /// applied.
    /// </summary>
    public static bool enableClicks = true;
    public static bool enableStaticJoystick = true;

    public static float lookSensitivity = 0.5f;
    public static float musicVolume = 1f;
    public static float soundsVolume = 1f;

    private string ENABLE_AUTO_AIM = "enableAutoAim";
    private string ENABLE_AUTO_FIRE = "enableAutoFire";
    private string ENABLE_STATIC_JOYSTICK = "enableStaticJoystick";

    private string LOOK_SENSITIVITY = "lookSensitivity";

    private string VOLUME_SOUNDS = "soundsVolume";
    private string VOLUME_MUSIC = "musicVolume";

    private string GRAPHICS_QUALITY = "graphicsQuality";

    /// <summary>
    /// The manual key holds the player's chosen region token. The best-region key is only read
    /// here, never written.
    /// </summary>
    private string REGION_KEY_MANUAL = "PUNCloudManualRegion";
    private string REGION_KEY_AUTO = "PUNCloudBestRegion";

    /// <summary>
    /// Read once in Awake. RegionDropdownValChange writes the pref but not this field, so only a
    /// later Awake sees a change.
    /// </summary>
    private string prefsRegionManual;

    public static int graphicsQualityLevel = 0;

    public delegate void AutoAimSettingsChangeAction(bool enabled);
    public static event AutoAimSettingsChangeAction OnAutoAimSettingsChange;

    public delegate void AutoFireSettingsChangeAction(bool enabled);
    public static event AutoFireSettingsChangeAction OnAutoFireSettingsChange;

    public delegate void LookSensSettingsChangeAction(float sens);
    public static event LookSensSettingsChangeAction OnLookSensSettingsChange;

    public delegate void StaticJoystickSettingsChangeAction(bool enabled);
    public static event StaticJoystickSettingsChangeAction OnStaticJoystickSettingsChange;

    private void Awake() {
        if (graphicsDropdownGo == null) { graphicsDropdownGo = GameObject.Find("GraphicsDropdown"); }
        if (graphicsDropdownGo != null) {
            graphicsDropdown = graphicsDropdownGo.GetComponent<Dropdown>();
            // Replaces the first three quality labels with localised text, so the dropdown needs
            // at least three options.
            graphicsDropdown.options[0].text = LocalisationManager.Translate("MinimumText");
            graphicsDropdown.options[1].text = LocalisationManager.Translate("MediumText");
            graphicsDropdown.options[2].text = LocalisationManager.Translate("MaximumText");
        }
        // gsh stays null when the scene has no GraphicsSettingsHelper. The Enable* helpers below
        // check for that before calling it.
        gsh = FindObjectOfType<GraphicsSettingsHelper>();

        // With no saved prefs, Awake loads quality 2, both volumes at 1, auto aim and auto fire
        // on, static joystick off and sensitivity 0.5.
        graphicsQualityLevel = PlayerPrefs.GetInt(GRAPHICS_QUALITY, 2);

        soundsVolume = PlayerPrefs.GetFloat(VOLUME_SOUNDS, 1f);
        musicVolume = PlayerPrefs.GetFloat(VOLUME_MUSIC, 1f);

        enableAutoAim = PlayerPrefs.GetInt(ENABLE_AUTO_AIM, 1) > 0;
        enableAutoFire = PlayerPrefs.GetInt(ENABLE_AUTO_FIRE, 1) > 0;
        enableStaticJoystick = PlayerPrefs.GetInt(ENABLE_STATIC_JOYSTICK, 0) > 0;

        lookSensitivity = PlayerPrefs.GetFloat(LOOK_SENSITIVITY, .5f);

        prefsRegionManual = PlayerPrefs.GetString(REGION_KEY_MANUAL, null);

        // Each widget is optional. Any assigned widget is set to its loaded value.
        if (autoAimToggle != null) { autoAimToggle.isOn = enableAutoAim; }

        if (autoFireToggle != null) { autoFireToggle.isOn = enableAutoFire; }

        if (staticJoystickToggle != null) { staticJoystickToggle.isOn = enableStaticJoystick; }

        if (lookSensitivitySlider != null) { lookSensitivitySlider.value = lookSensitivity; }

        if (graphicsDropdown != null) { graphicsDropdown.value = graphicsQualityLevel; }

        if (volumeSoundsSlider != null) { volumeSoundsSlider.value = soundsVolume; }

        if (volumeMusicSlider != null) { volumeMusicSlider.value = musicVolume; }

        UpdateRegionSettings();
        SetGraphics(graphicsQualityLevel);
        // enableSounds has not been recomputed from the volume yet, so clicks take the value it
        // held before this Awake.
        enableClicks = enableSounds;
        // ApplySoundsVolume runs one frame later and sets enableSounds again from the volume, so
        // AudioMixerCor turns the sounds of demo mode off once more after it.
        if (ObjectFinder.GetDemoMode()) { enableSounds = false; }
        StartCoroutine(AudioMixerCor());
    }
    
    IEnumerator AudioMixerCor() {
        // The mixer volumes are applied one frame after Awake rather than inside it.
        yield return null;
        ApplySoundsVolume(soundsVolume);
        ApplyMusicVolume(musicVolume);
        if (ObjectFinder.GetDemoMode()) { enableSounds = false; }
    }

    public void SetSoundsVolume() {
        soundsVolume = volumeSoundsSlider.value;

        PlayerPrefs.SetFloat(VOLUME_SOUNDS, soundsVolume);
        PlayerPrefs.Save();

        ApplySoundsVolume(soundsVolume);
    }

    public void SetMusicVolume() {
        musicVolume = volumeMusicSlider.value;

        PlayerPrefs.SetFloat(VOLUME_MUSIC, musicVolume);
        PlayerPrefs.Save();

        ApplyMusicVolume(musicVolume);
    }

    public void SetSensitivity() {
        lookSensitivity = lookSensitivitySlider.value;

        PlayerPrefs.SetFloat(LOOK_SENSITIVITY, lookSensitivity);
        PlayerPrefs.Save();

        ApplyLookSensitivity(lookSensitivity);
    }

    public void ApplySoundsVolume(float _volume) {
        // Converts a 0 to 1 slider value to decibels: 1 gives 0 dB and 0.1 gives -20 dB. Below -25
        // dB (about 0.056) the level is forced to -80 dB and sounds are turned off. A value of 0
        // gives negative infinity from Log10 and falls into that same case.
        float dbVolume = 20f * Mathf.Log10(_volume);

        if(dbVolume < -25f) {
            dbVolume = -80f;
            enableSounds = false;
        } else enableSounds = true;

        masterMixer.SetFloat("soundsVol", dbVolume);
    }

    public void ApplyMusicVolume(float _volume) {
        // Uses the same conversion and -25 dB cut-off as ApplySoundsVolume, but sets musicVol and
        // enableMusic.
        float dbVolume = 20f * Mathf.Log10(_volume);

        if(dbVolume < -25f) {
            dbVolume = -80f;
            enableMusic = false;
        } else enableMusic = true;

        masterMixer.SetFloat("musicVol", dbVolume);
    }

    /// <summary>
    /// Only raises the event. SetSensitivity updates lookSensitivity first, so calling this alone
    /// leaves the static field unchanged.
    /// </summary>
    public void ApplyLookSensitivity(float _sensitivity) {
        if (OnLookSensSettingsChange != null) {
            OnLookSensSettingsChange.Invoke(_sensitivity);
        }
    }

    public void SetAutoAim() {
        // Reads the toggle directly, so autoAimToggle must be assigned wherever this callback is
        // wired. SetAutoFire and SetStaticJoystick work the same way with their own toggles.
        enableAutoAim = autoAimToggle.isOn;

        PlayerPrefs.SetInt(ENABLE_AUTO_AIM, enableAutoAim ? 1 : 0);
        PlayerPrefs.Save();

        if (OnAutoAimSettingsChange != null) {
            OnAutoAimSettingsChange.Invoke(enableAutoAim);
        }
    }

    public void SetAutoFire() {
        enableAutoFire = autoFireToggle.isOn;

        PlayerPrefs.SetInt(ENABLE_AUTO_FIRE, enableAutoFire ? 1 : 0);
        PlayerPrefs.Save();

        if (OnAutoFireSettingsChange != null) {
            OnAutoFireSettingsChange.Invoke(enableAutoFire);
        }
    }

    public void SetStaticJoystick() {
        enableStaticJoystick = staticJoystickToggle.isOn;

        PlayerPrefs.SetInt(ENABLE_STATIC_JOYSTICK, enableStaticJoystick ? 1 : 0);
        PlayerPrefs.Save();

        if (OnStaticJoystickSettingsChange != null) {
            OnStaticJoystickSettingsChange.Invoke(enableStaticJoystick);
        }
    }

    public void GraphicsDropdownValChange() {
        // Does nothing when Awake found no graphics dropdown. Otherwise the index is saved and
        // applied at once.
        if (graphicsDropdown != null) {
            graphicsQualityLevel = graphicsDropdown.value;
            PlayerPrefs.SetInt(GRAPHICS_QUALITY, graphicsQualityLevel);
            PlayerPrefs.Save();
            SetGraphics(graphicsQualityLevel);
        }
    }

    public void RegionDropdownValChange() {
        if (regionDropdown != null) {
            int dropdownIndex = regionDropdown.value;

            // Index 8 is the entry after the eight region tokens. Choosing it clears the manual
            // region pref.
            if(dropdownIndex == 8) {                                        //custom
                PlayerPrefs.SetString(REGION_KEY_MANUAL, null);
            } else {
                string autoRegionToken = PlayerPrefs.GetString(REGION_KEY_AUTO, string.Empty);
                string regionToken = GetRegionToken(dropdownIndex);

                // Picking the best automatic region also clears the manual pref. With best region
                // "eu", index 0 clears it and index 1 stores "us".
                if (regionToken == autoRegionToken) {                       //auto
                    PlayerPrefs.SetString(REGION_KEY_MANUAL, null);
                } else {                                                    //manual
                    PlayerPrefs.SetString(REGION_KEY_MANUAL, regionToken);
                }
            }
            PlayerPrefs.Save();
        }
    }

    public void UpdateRegionSettings() {
        if(regionDropdown != null) {
            // 8 stands for no known automatic region. GetRegionNum also returns 8 for an unknown
            // token, so an unrecognised best region labels and selects entry 8, and the dropdown
            // needs at least nine options.
            int autoRegionNum = 8;
            string autoRegionToken = PlayerPrefs.GetString(REGION_KEY_AUTO, string.Empty);
            if(!string.IsNullOrEmpty(autoRegionToken)) {
                autoRegionNum = GetRegionNum(autoRegionToken);
                regionDropdown.options[autoRegionNum].text = regionDropdown.options[autoRegionNum].text + " (AUTO)";
            }

            // The selection uses the saved manual region first, then the automatic one, then entry
            // 8.
            if (!string.IsNullOrEmpty(prefsRegionManual)) {             //custom
                int regionNum = GetRegionNum(prefsRegionManual);
                regionDropdown.value = regionNum;
                // The caption is copied from the option text so it shows the label as changed
                // above, including any " (AUTO)" suffix.
                regionDropdown.captionText.text = regionDropdown.options[regionNum].text;
            } else if (!string.IsNullOrEmpty(autoRegionToken)) {        //auto
                regionDropdown.value = autoRegionNum;
                regionDropdown.captionText.text = regionDropdown.options[autoRegionNum].text;
            } else {
                regionDropdown.value = 8;       //custom
            }
        }
    }

    /// <summary>
    /// GetRegionToken and GetRegionNum are inverses for indexes 0 to 7. Index 8 or any other index
    /// gives null, and an unknown token gives 8.
    /// </summary>
    private string GetRegionToken(int listNum) {
        switch (listNum) {
            case 0: return "eu";
            case 1: return "us";
            case 2: return "sa";
            case 3: return "ru";
            case 4: return "asia";
            case 5: return "kr";
            case 6: return "au";
            case 7: return "in";
        }
        return null;
    }
    private int GetRegionNum(string region) {
        switch (region) {
            case "eu": return 0;
            case "us": return 1;
            case "sa": return 2;
            case "ru": return 3;
            case "asia": return 4;
            case "kr": return 5;
            case "au": return 6;
            case "in": return 7;
        }
        return 8;
    }

    private void SetGraphics(int qualityLevel) {
        // Levels 0 to 2 each set shadows, weather and high-setting water. Any other level turns
        // shadows and weather on and does not call the water setting.
        switch (qualityLevel) {
            case 0:                     //min
                EnableShadows(false);
                EnableWeather(false);
                EnableHighSettingsWater(false);
                break;
            case 1:                     //medium
                EnableShadows(false);
                EnableWeather(true);
                EnableHighSettingsWater(true);
                break;
            case 2:                     //max
                EnableShadows(true);
                EnableWeather(true);
                EnableHighSettingsWater(true);
                break;
            default:                    //max
                EnableShadows(true);
                EnableWeather(true);
                break;
        }
    }

    private void EnableShadows(bool enable) {
        if (gsh != null) { gsh.EnableShadows(enable); }
    }

    private void EnableWeather(bool enable) {
        if (gsh != null) { gsh.EnableWeather(enable); }
    }

    private void EnableHighSettingsWater(bool enable) {
        if (gsh != null) { gsh.EnableHighSettingsWater(enable); }
    }
}
