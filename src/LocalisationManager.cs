/*
 * Applies system-language translations to UI Text objects through a lazily created singleton. Each
 * entry point first switches the SmartLocalization language to the system's two-letter code, then
 * looks up values by key; for Text objects tagged TranslatableText, the object's name is the key
 * and a found value replaces the displayed text.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LocalisationManager : MonoBehaviour {

	private static LocalisationManager _instance;

	private string currentLang = string.Empty;

	private GameObject translatableText;
	private GameObject[] translatableTexts;

	private Text[] allTexts;

	private string correntKey;
	
	/// <summary>
	/// Reuses an instance already in the scene; otherwise instantiates the LocalisationManager
	/// prefab from Resources and keeps it across scene loads.
	/// </summary>
	public static LocalisationManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (LocalisationManager)FindObjectOfType(typeof (LocalisationManager));
				
				if (_instance == null)
				{
					var singletonObject = Instantiate(Resources.Load<GameObject>("LocalisationManager"));
					_instance = singletonObject.GetComponent<LocalisationManager>();
					singletonObject.name = "(singleton) " + typeof(LocalisationManager).ToString();
					DontDestroyOnLoad(singletonObject);
				}
			}
			return _instance;
		}
	}

	public static void Initialise () {
		Instance.Translate ();
	}

	public static void Initialise (GameObject parent) {
		Instance.Translate ( parent );
	}

	private void Translate (){
		currentLang = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
		LanguageManager.Instance.ChangeLanguage(currentLang);

		translatableTexts = GameObject.FindGameObjectsWithTag ("TranslatableText");

		foreach (var txt in translatableTexts) {
			// A null lookup leaves the existing text as is, and any exception is swallowed so one
			// failing object does not stop the loop.
			try{
				correntKey = LanguageManager.Instance.GetTextValue(txt.name);
				if(correntKey != null){
					txt.GetComponent<Text>().text = correntKey;
				}
			}catch {
			}
		}
	}

	private void Translate ( GameObject parent ) {
		currentLang = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
		LanguageManager.Instance.ChangeLanguage(currentLang);
		// Passing true includes inactive children, so hidden panels are translated as well.
		allTexts = parent.GetComponentsInChildren<Text> (true);
		
		foreach (var txt in allTexts) {
			if(txt.CompareTag("TranslatableText")){
				try{
					correntKey = LanguageManager.Instance.GetTextValue(txt.name);
					if(correntKey != null){
						txt.text = correntKey;
					}
				}catch {
				}
			}
		}
	}

	private string TranslateWord ( string key ) {
		currentLang = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
		LanguageManager.Instance.ChangeLanguage(currentLang);
		correntKey = LanguageManager.Instance.GetTextValue(key);
		if(correntKey != null){
			return correntKey;
		} else {
			// A missing key yields an empty string rather than null.
			return string.Empty;
		}
	}

	public static string Translate ( string key ) {
		return Instance.TranslateWord ( key );
	}
}
