/*
 * Keeps the crystal and experience counts in PlayerPrefs as strings produced by B64X.Encrypt. Each
 * key combines a fixed field with a MenuManager state value. Each read goes back to PlayerPrefs
 * and decrypts, rather than trusting the cached fields. Initialise should run first: it seeds
 * missing keys with zero and finds the crystal label, without which the UI updates are skipped.
 * Static wrappers route through a lazily found or instantiated singleton. Cloud data carries only
 * the experience level, and it can raise local experience but never lower it.
 */
using UnityEngine;
using Assets.Scripts.Common;
using System;
using UnityEngine.UI;

public class CurrencyExpManager: MonoBehaviour {

	public delegate void ChangeCrystalsCountEvent(int count);

	public static event ChangeCrystalsCountEvent OnChangeCrystalsCount;

	private static CurrencyExpManager _instance;

	private int currencyCount;
	private int experienceCount;

	private Text currencyText;

	private string tempStr;

	private string ccPswd = "CURRENCY_KEY_PLACEHOLDER";
	private string expPswd = "EXPERIENCE_KEY_PLACEHOLDER";

	private string ppCKey = "networkPingStats";
	private string ppEKey = "networkDnsStats";

	private void FindElements(){
		currencyText = ObjectFinder.CrystalCountText ();

		// Writing zero for an absent key means later reads always have a value to decrypt.
		if (!PlayerPrefs.HasKey (ppCKey)) {
			InstanceSetCurrencyCount (0);
		}

		if (!PlayerPrefs.HasKey (ppEKey)) {
			InstanceSetExperienceCount (0);
		}

		currencyCount = InstanceGetCurrencyCount ();
		experienceCount = InstanceGetExperienceCount ();

		if (currencyText != null) {
			currencyText.text = currencyCount.ToString ();
		}
	}

	// ********  CURRENCY AND EXPERIENCE ************

	public void InstanceChangeCurrencyCount(int changeCount){

		// Re-reads the stored value, so changes made elsewhere through the setters are not lost.
		currencyCount = InstanceGetCurrencyCount ();

		// A change that would go below zero is dropped entirely: nothing is saved, no notification
		// is shown and no event fires. For example, with 5 crystals a change of -8 leaves 5. A
		// change of 0 passes and shows a MinusCrystal notification reading "0".
		if (currencyCount + changeCount >= 0) {

			currencyCount += changeCount;

			InstanceSetCurrencyCount (currencyCount);

			if (changeCount > 0) {
				NotificationsManager.ShowNotification (NotificationsManager.NotificationType.PlusCrystal, "+" + changeCount.ToString ());
			} else {
				NotificationsManager.ShowNotification (NotificationsManager.NotificationType.MinusCrystal, changeCount.ToString ());
			}

			if (OnChangeCrystalsCount != null) {
				OnChangeCrystalsCount (changeCount);
			}
		}

		// Runs even when the change was rejected, so the label shows the current stored count.
		if (currencyText != null) {
			currencyText.text = currencyCount.ToString ();
		}

	}

	public void InstanceChangeExperienceCount(int changeCount){

		experienceCount = InstanceGetExperienceCount ();

		// The same non-negative rule as currency, but without notifications or an event. The
		// visualiser is updated in either case.
		if (experienceCount + changeCount >= 0) {
			experienceCount += changeCount;
			InstanceSetExperienceCount (experienceCount);

		}

	    ExperienceVisualizer.UpdateExperienceVisualisation (experienceCount, true);
	}

	public int InstanceGetCurrencyCount(){

		tempStr = B64X.Decrypt (PlayerPrefs.GetString (ppCKey), ccPswd + MenuManager.MidState);

		return ReadString (tempStr);

	}

	public int InstanceGetExperienceCount(){

		tempStr = B64X.Decrypt (PlayerPrefs.GetString (ppEKey), expPswd + MenuManager.EndState);

		return ReadString (tempStr);
	}

	public void InstanceSetCurrencyCount(int count){

		tempStr = B64X.Encrypt (MakeString (count), ccPswd + MenuManager.MidState);

		PlayerPrefs.SetString (ppCKey, tempStr);
		PlayerPrefs.Save ();
	}

	public void InstanceSetExperienceCount(int count){

		tempStr = B64X.Encrypt (MakeString (count), expPswd + MenuManager.EndState);

		PlayerPrefs.SetString (ppEKey, tempStr);
		PlayerPrefs.Save ();
	}

	private void InstanceReadCloudData(string _clodData){

		string[] arr_str = _clodData.Split ('|');

		string levelStr = null;

		// The level is taken from the tenth '|'-separated field. If that field is missing, the
		// level is treated as 0, so nothing changes.
		if (arr_str.Length > 9) {
			levelStr = arr_str [9];
		}

		if (levelStr == null) {
			levelStr = "0";
		}

		float levelFromSave = float.Parse(levelStr);

		float localLevelFloat = ExperienceVisualizer.GetLevelFloat ();

		// Only a higher cloud level is applied. The experience total is derived from that level
		// and then saved.
		if (levelFromSave > localLevelFloat) {

			int newExperience = ExperienceVisualizer.GetExpCount (levelFromSave);

			InstanceSetExperienceCount (newExperience);

			ExperienceVisualizer.UpdateExperienceVisualisation (newExperience, false);

		}

	}
	// *********** helper _functions **********

	public static CurrencyExpManager instance{

		get{
			// Prefers an existing instance in the scene. Otherwise it loads the
			// "CurrencyExpManager" prefab from Resources and keeps it alive across scene loads.
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(CurrencyExpManager)) as CurrencyExpManager;

				// if needed, we create one
				if (_instance == null) {
					var singletonObject = GameObject.Instantiate(Resources.Load<GameObject>("CurrencyExpManager"));
					_instance = singletonObject.GetComponent<CurrencyExpManager>();

					singletonObject.name = "(singleton) " + typeof(CurrencyExpManager);
					DontDestroyOnLoad(singletonObject);
				}
			}

			return _instance;
		}

	}

	int ReadString(string stringVal){

		// Takes the first run of digits. The prefix added by MakeString has none, so "…42" reads
		// back as 42. A string with no digits reads as 0.
		System.Text.RegularExpressions.Match numbersM = System.Text.RegularExpressions.Regex.Match (stringVal, @"(\d+)");
		if (numbersM.Success) {

			string numberVal = numbersM.Groups [1].Value;
			return Int32.Parse(numberVal);
		}

		return 0;
	}

	string MakeString(int count){
		return "DxtgfnQybF"+ count.ToString ();
	}

	// ************ external calls ****
	public static void ChangeCurrencyCount(int count){
		instance.InstanceChangeCurrencyCount (count);
	}

	public static void ChangeExperienceCount(int count){
		instance.InstanceChangeExperienceCount (count);
	}

	public static int GetCurrencyCount(){
		return instance.InstanceGetCurrencyCount ();
	}

	public static int GetExperienceCount(){
		return instance.InstanceGetExperienceCount ();
	}

	// ************ cloud calls *************
	public static string CreateCloudData(){
		return ExperienceVisualizer.GetLevelFloat ().ToString ();
	}

	public static void ReadCloudData(string _data){
		instance.InstanceReadCloudData (_data);
	}

	public static void Initialise(){
		instance.FindElements ();
	}
}
