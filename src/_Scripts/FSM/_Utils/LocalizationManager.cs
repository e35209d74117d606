using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

	public static LocalizationManager instance;

	// the words file shipped with the game: { language: { key: word } }
	Dictionary<string, Dictionary<string, string>> words;

	void Awake () {
		instance = this;
		words = JsonReader.Deserialize<Dictionary<string, Dictionary<string, string>>> (Resources.Load<TextAsset> ("Words").text);
	}

	// the word for key in the language (English while none is chosen); a message the file lacks is shown as it is
	public string GetWord(string language, string key){
		Dictionary<string, string> languageWords;
		if (!words.TryGetValue (language, out languageWords)) {
			languageWords = words ["English"];
		}
		string word;
		return languageWords.TryGetValue (key, out word) ? word : key;
	}
}
