/*
 * Applies graphics quality toggles to scene objects: shadow receiving on a set of renderers,
 * weather effects, and a swap between low and high quality water. Each method skips null
 * references, and the weather and water methods call SetActive only when the active state would
 * actually change.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class GraphicsSettingsHelper : MonoBehaviour
{
    public Renderer[] shadowsRecievers;
    public WeatherManager weatherManager;
    public GameObject separateWeatherEffect;
    public GameObject lowSettingsWater;
    public GameObject highSettingsWater;
    
    public void EnableShadows(bool enable)
    {
        // An empty array does nothing, and null entries inside the array are skipped.
        if (shadowsRecievers.Length > 0)
        {
            for (int i = 0; i < shadowsRecievers.Length; i++)
            {
                if (shadowsRecievers[i] != null)
                {
                    shadowsRecievers[i].receiveShadows = enable;
                }
            }
        }
    }

    public void EnableWeather(bool enable)
    {
        // Weather manager and separate effect are handled independently, so either may be absent.
        if (weatherManager != null)
        {
            weatherManager.EnableWeatherManager(enable);
        }

        if (separateWeatherEffect != null && separateWeatherEffect.activeSelf != enable)
        {
            separateWeatherEffect.SetActive(enable);
        }
    }

    public void EnableHighSettingsWater(bool enable)
    {
        // The two water objects are kept opposite each other: true shows the high one and hides
        // the low one, and false does the reverse.
        if (lowSettingsWater != null && lowSettingsWater.activeSelf != !enable)
        {
            lowSettingsWater.SetActive(!enable);
        }

        if (highSettingsWater != null && highSettingsWater.activeSelf != enable)
        {
            highSettingsWater.SetActive(enable);
        }
    }
}
