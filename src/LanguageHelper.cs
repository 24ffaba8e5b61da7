/*
 * Maps the platform's reported system language to a two-letter code string. One static method
 * reads Application.systemLanguage, picks the code in a switch and returns it, keeping no state
 * between calls.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LanguageHelper
{
	public static string Get2LetterISOCodeFromSystemLanguage()
	{
		// Fallback for any SystemLanguage value without a case below. It is uppercase "EN", while
		// the English and Unknown cases return lowercase "en", so a case-sensitive comparison sees
		// these as two different strings.
		string systemLanguage2Letter = "EN";
		// The language is read fresh on every call; nothing is cached.
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Afrikaans:
				systemLanguage2Letter = "af";
				break;
			case SystemLanguage.Arabic:
				systemLanguage2Letter = "ar";
				break;
			case SystemLanguage.Basque:
				systemLanguage2Letter = "eu";
				break;
			case SystemLanguage.Belarusian:
				systemLanguage2Letter = "by";
				break;
			case SystemLanguage.Bulgarian:
				systemLanguage2Letter = "bg";
				break;
			case SystemLanguage.Catalan:
				systemLanguage2Letter = "ca";
				break;
			case SystemLanguage.Chinese:
				systemLanguage2Letter = "zh";
				break;
			case SystemLanguage.Czech:
				systemLanguage2Letter = "cs";
				break;
			case SystemLanguage.Danish:
				systemLanguage2Letter = "ds";
				break;
			case SystemLanguage.Dutch:
				systemLanguage2Letter = "nl";
				break;
			case SystemLanguage.English:
				systemLanguage2Letter = "en";
				break;
			case SystemLanguage.Estonian:
				systemLanguage2Letter = "et";
				break;
			case SystemLanguage.Faroese:
				systemLanguage2Letter = "fo";
				break;
			case SystemLanguage.Finnish:
				systemLanguage2Letter = "fi";
				break;
			case SystemLanguage.French:
				systemLanguage2Letter = "fr";
				break;
			case SystemLanguage.German:
				systemLanguage2Letter = "de";
				break;
			case SystemLanguage.Greek:
				systemLanguage2Letter = "el";
				break;
			case SystemLanguage.Hebrew:
				systemLanguage2Letter = "iw";
				break;
			case SystemLanguage.Hungarian:
				systemLanguage2Letter = "hu";
				break;
			case SystemLanguage.Icelandic:
				systemLanguage2Letter = "is";
				break;
			case SystemLanguage.Indonesian:
				systemLanguage2Letter = "in";
				break;
			case SystemLanguage.Italian:
				systemLanguage2Letter = "it";
				break;
			case SystemLanguage.Japanese:
				systemLanguage2Letter = "ja";
				break;
			case SystemLanguage.Korean:
				systemLanguage2Letter = "ko";
				break;
			case SystemLanguage.Latvian:
				systemLanguage2Letter = "lv";
				break;
			case SystemLanguage.Lithuanian:
				systemLanguage2Letter = "lt";
				break;
			case SystemLanguage.Norwegian:
				systemLanguage2Letter = "no";
				break;
			case SystemLanguage.Polish:
				systemLanguage2Letter = "pl";
				break;
			case SystemLanguage.Portuguese:
				systemLanguage2Letter = "pt";
				break;
			case SystemLanguage.Romanian:
				systemLanguage2Letter = "ro";
				break;
			case SystemLanguage.Russian:
				systemLanguage2Letter = "ru";
				break;
			case SystemLanguage.SerboCroatian:
				systemLanguage2Letter = "sh";
				break;
			case SystemLanguage.Slovak:
				systemLanguage2Letter = "sk";
				break;
			case SystemLanguage.Slovenian:
				systemLanguage2Letter = "sl";
				break;
			case SystemLanguage.Spanish:
				systemLanguage2Letter = "es";
				break;
			case SystemLanguage.Swedish:
				systemLanguage2Letter = "sv";
				break;
			case SystemLanguage.Thai:
				systemLanguage2Letter = "th";
				break;
			case SystemLanguage.Turkish:
				systemLanguage2Letter = "tr";
				break;
			case SystemLanguage.Ukrainian:
				systemLanguage2Letter = "uk";
				break;
			case SystemLanguage.Vietnamese:
				systemLanguage2Letter = "vi";
				break;
			// Unknown is mapped explicitly to lowercase "en" instead of reaching the uppercase
			// default.
			case SystemLanguage.Unknown:
				systemLanguage2Letter = "en";
				break;
		}
		// Every path, including the default, yields a string of exactly two characters.
		return systemLanguage2Letter;
	}
}
