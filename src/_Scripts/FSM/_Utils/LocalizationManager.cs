using System;
using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

	public static LocalizationManager instance;

	// the words file shipped with the game: { language: { key: word } }
	public string wordsFile = "Words.json";
	// used while no language is chosen
	public string defaultLanguage = "English";

	Dictionary<string, Dictionary<string, string>> words;

	void Awake () {
		instance = this;
		words = JsonReader.Deserialize<Dictionary<string, Dictionary<string, string>>> (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Resources", wordsFile)));
	}

	// the word for key in the language; a key the file lacks is shown as it is
	public string GetWord(string language, string key){
		Dictionary<string, string> languageWords;
		if (!words.TryGetValue (language, out languageWords)) {
			languageWords = words [defaultLanguage];
		}
		string word;
		return languageWords.TryGetValue (key, out word) ? word : key;
	}
}
