/// <summary>
/// PlayerPrefs keys written by name, as PrefsKeys.FragLimit.ToString().
/// </summary>
public enum PrefsKeys
{
    FragLimit
}
