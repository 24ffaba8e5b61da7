/*
 * Drives the settings screen through its UI controls and checks each result in PlayerPrefs, in
 * SettingsManager's static fields and events, and in its master AudioMixer's exposed parameters.
 * Every test starts from OpenSettings, and values seeded in PlayerPrefs before that call are what
 * the screen loads. The region tests cover a dropdown that writes or clears the manual region key.
 * The last test reaches the settings from the in-mission pause screen, where the graphics choice
 * switches the map's quality objects.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Settings. The sliders, toggles and dropdowns call their SettingsManager handler through
    // the onValueChanged bindings of MenuSettingsUI; a test moves the control.
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Boots to the menu and opens the settings, failing at once if another screen ends up
        /// active; the SettingsManager returned is whichever one FindObjectOfType finds.
        /// </summary>
        static SettingsManager OpenSettings()
        {
            BootToMenu();
            Press("SettingsButton", 20);
            Assert.Equal(UIScreen.UIScreenType.MenuSettingsUI, ActiveScreen());
            return Object.FindObjectOfType<SettingsManager>();
        }

        /// <summary>The value the settings wrote to an exposed mixer parameter (the stand-in keeps them).</summary>
        static float Mixer(SettingsManager settings, string parameter)
        {
            // The written values sit in a non-public dictionary field, so they are read by
            // reflection; a parameter the settings never wrote throws KeyNotFoundException and
            // fails the test.
            FieldInfo field = typeof(AudioMixer).GetField("parameters", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((Dictionary<string, float>)field.GetValue(settings.masterMixer))[parameter];
        }

        [Fact]
        public void EachSettingIsStoredAndApplied()
        {
            SettingsManager settings = OpenSettings();
            // Sentinels outside the values the test sets, so an event that never fires cannot pass
            // for a real one.
            float sensitivityEvent = -1f;
            bool? autoAimEvent = null;
            SettingsManager.LookSensSettingsChangeAction onSens = s => sensitivityEvent = s;
            SettingsManager.AutoAimSettingsChangeAction onAim = e => autoAimEvent = e;
            // The events are static, so the handlers are removed in finally; otherwise they would
            // stay attached in later tests, even when a control assignment throws.
            SettingsManager.OnLookSensSettingsChange += onSens;
            SettingsManager.OnAutoAimSettingsChange += onAim;
            try
            {
                // A Unity UI control raises onValueChanged only when its value actually changes,
                // so each control is moved to a value other than the one it loaded with; an equal
                // value would leave PlayerPrefs untouched.
                Find<Slider>("SoundsVolumeSlider").value = 0.5f;
                Find<Slider>("MusicVolumeSlider").value = 0f;
                Find<Slider>("LookSensitivitySlider").value = 0.8f;
                Find<Toggle>("AutoAimToggle").isOn = false;
                Find<Toggle>("AutoFireToggle").isOn = false;
                Find<Toggle>("StaticJoystickToggle").isOn = true;
                Find<Dropdown>("GraphicsDropdown").value = 0;
            }
            finally
            {
                SettingsManager.OnLookSensSettingsChange -= onSens;
                SettingsManager.OnAutoAimSettingsChange -= onAim;
            }

            Assert.Equal(0.5f, PlayerPrefs.GetFloat("soundsVolume"));
            // The third argument is decimal-place precision, so -6.02 is checked to two places,
            // while a muted channel is asserted at exactly -80.
            Assert.Equal(-6.02f, Mixer(settings, "soundsVol"), 2);
            Assert.True(SettingsManager.enableSounds);
            // Defaults of 1f and -1 differ from the expected values, so a key the setting never
            // wrote fails here instead of passing as 0.
            Assert.Equal(0f, PlayerPrefs.GetFloat("musicVolume", 1f));
            Assert.Equal(-80f, Mixer(settings, "musicVol"));
            Assert.False(SettingsManager.enableMusic);
            Assert.Equal(0.8f, PlayerPrefs.GetFloat("lookSensitivity"));
            Assert.Equal(0.8f, sensitivityEvent);
            Assert.Equal(0, PlayerPrefs.GetInt("enableAutoAim", -1));
            Assert.False(SettingsManager.enableAutoAim);
            Assert.False(autoAimEvent);
            Assert.Equal(0, PlayerPrefs.GetInt("enableAutoFire", -1));
            Assert.False(SettingsManager.enableAutoFire);
            Assert.Equal(1, PlayerPrefs.GetInt("enableStaticJoystick"));
            Assert.True(SettingsManager.enableStaticJoystick);
            Assert.Equal(0, PlayerPrefs.GetInt("graphicsQuality", -1));
            Assert.Equal(0, SettingsManager.graphicsQualityLevel);
            AssertNoErrors();
        }

        [Fact]
        public void StoredSettingsAreLoadedIntoTheControlsAndTheMixerAtStart()
        {
            // Seeded before OpenSettings so the screen reads them as it loads; enableAutoFire is
            // left unset, and its toggle is expected on.
            PlayerPrefs.SetFloat("soundsVolume", 0.01f);
            PlayerPrefs.SetFloat("musicVolume", 0.5f);
            PlayerPrefs.SetFloat("lookSensitivity", 0.9f);
            PlayerPrefs.SetInt("enableAutoAim", 0);
            PlayerPrefs.SetInt("enableStaticJoystick", 1);
            PlayerPrefs.SetInt("graphicsQuality", 1);

            SettingsManager settings = OpenSettings();

            Assert.Equal(0.01f, Find<Slider>("SoundsVolumeSlider").value);
            Assert.Equal(0.9f, Find<Slider>("LookSensitivitySlider").value);
            Assert.False(Find<Toggle>("AutoAimToggle").isOn);
            Assert.True(Find<Toggle>("AutoFireToggle").isOn);
            Assert.True(Find<Toggle>("StaticJoystickToggle").isOn);
            Assert.Equal("MEDIUM", Find<Dropdown>("GraphicsDropdown").captionText.text);
            Assert.Equal(0.9f, SettingsManager.lookSensitivity);
            Assert.False(SettingsManager.enableAutoAim);
            Assert.True(SettingsManager.enableStaticJoystick);
            Assert.Equal(1, SettingsManager.graphicsQualityLevel);
            // Below -25 dB the channel is muted and flagged off.
            Assert.Equal(-80f, Mixer(settings, "soundsVol"));
            Assert.False(SettingsManager.enableSounds);
            Assert.Equal(-6.02f, Mixer(settings, "musicVol"), 2);
        }

        [Fact]
        public void TheMenuDemoStartsWithSoundsOffAtAStoredVolume()
        {
            PlayerPrefs.SetFloat("soundsVolume", 0.5f);

            SettingsManager settings = OpenSettings();

            // At a stored 0.5 the mixer level follows the volume, yet enableSounds stays false in
            // the menu.
            Assert.Equal(-6.02f, Mixer(settings, "soundsVol"), 2);
            Assert.False(SettingsManager.enableSounds);
        }

        [Fact]
        public void ChoosingARegionStoresItAsTheManualRegionAndTheLastEntryClearsIt()
        {
            OpenSettings();
            Dropdown region = Find<Dropdown>("RegionDropdown");

            region.value = 3;
            Assert.Equal("ru", PlayerPrefs.GetString("PUNCloudManualRegion"));

            // Index 3 stored ru; index 8, the last entry, writes an empty string rather than
            // deleting the key, and the "unset" default on the read tells the two apart.
            region.value = 8;
            Assert.Equal("", PlayerPrefs.GetString("PUNCloudManualRegion", "unset"));
        }

        [Fact]
        public void TheBestRegionIsMarkedAutoAndChoosingItStoresNoManualRegion()
        {
            PlayerPrefs.SetString("PUNCloudBestRegion", "asia");
            OpenSettings();
            Dropdown region = Find<Dropdown>("RegionDropdown");

            Assert.Equal(4, region.value);
            Assert.Equal("ASIA (AUTO)", region.captionText.text);

            // Going through 0 first makes 4 a real change that fires the handler; setting the
            // value the dropdown already holds would fire nothing.
            region.value = 0;
            region.value = 4;
            Assert.Equal("", PlayerPrefs.GetString("PUNCloudManualRegion", "unset"));
        }

        [Fact]
        public void AStoredManualRegionIsShownAtStart()
        {
            PlayerPrefs.SetString("PUNCloudBestRegion", "eu");
            PlayerPrefs.SetString("PUNCloudManualRegion", "kr");

            OpenSettings();

            // The stored manual region kr wins over the stored best region eu and selects index 5,
            // whose caption carries no AUTO mark.
            Assert.Equal(5, Find<Dropdown>("RegionDropdown").value);
            Assert.Equal("KOREA", Find<Dropdown>("RegionDropdown").captionText.text);
        }

        [Fact]
        public void OffAndroidTheSettingsHideTheGooglePlayPanel()
        {
            OpenSettings();

            // GameObject.Find returns null for objects that are missing or inactive, so either one
            // passes.
            Assert.Null(GameObject.Find("GooglePlayPanel"));
        }

        [Fact]
        public void InAMissionThePauseScreenOpensTheSettingsWhoseGraphicsChoiceSwitchesTheMap()
        {
            StartMission();
            GraphicsSettingsHelper map = Object.FindObjectOfType<GraphicsSettingsHelper>();
            // Nothing stored: maximum, with shadows, weather and the high-settings water.
            Assert.True(map.shadowsRecievers[0].receiveShadows && map.weatherManager.enabled && map.separateWeatherEffect.activeSelf);
            Assert.True(map.highSettingsWater.activeSelf && !map.lowSettingsWater.activeSelf);

            // Escape opens the pause screen; the settings then open over it as a single screen,
            // while ActiveScreen stays GamePauseUI and time stays frozen.
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(20);
            Press("SettingsButton", 20);
            UISingleScreenBase settings = Find<UISingleScreenBase>("GameSettingsUI");
            Assert.True(settings.ScreenActivated);
            Assert.Equal(UIScreen.UIScreenType.GamePauseUI, ActiveScreen());
            Assert.Equal(0f, Time.timeScale);

            Find<Dropdown>("GraphicsDropdown").value = 0;
            Assert.False(map.shadowsRecievers[0].receiveShadows || map.weatherManager.enabled || map.separateWeatherEffect.activeSelf);
            Assert.True(!map.highSettingsWater.activeSelf && map.lowSettingsWater.activeSelf);

            Press("CloseSettingsButton", 20);
            Assert.False(settings.gameObject.activeSelf);
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.Equal(1f, Time.timeScale);
            AssertNoErrors();
        }
    }
}
