/*
 * Loads key-to-text translations from a JSON file under StreamingAssets/lang and applies them to
 * UI Text components. LoadLanguageTranslation clears earlier data and refills a key dictionary,
 * and Traslate(string) looks up one key. Traslate(Text[]) first reverts the texts it translated on
 * the previous call, then replaces each text that matches a key and records the reverse mapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

[System.Serializable]
public class LanguageData{
	public string key;
	public string traslation;
}

[System.Serializable]
public class LanguageList{
	public List<LanguageData> translations = new List<LanguageData>();
}

public  class LanguageHelper{
	static string lgFileName = "cn";
	
	static LanguageList aLgTranslationList = new LanguageList();

	static IDictionary<string, string> translations = new Dictionary<string, string>();

	//En argumento se pasa el nombre del archivo json 
	public static void LoadLanguageTranslation(string aLgFileName){
		lgFileName=aLgFileName;
		// Both stores are cleared so keys from the previous language do not survive;
		// inverseTranslations is kept, so the next Traslate(Text[]) can still revert texts shown
		// in the old language.
		aLgTranslationList.translations.Clear();
		translations.Clear();
		ReadTranslationFromJson();
	}
	
	//Rellena la lista a partir del .json
	private static void ReadTranslationFromJson(){
		if(!string.IsNullOrEmpty(lgFileName)){
			string path = Path.Combine(Application.streamingAssetsPath, "lang");
			path = Path.Combine(path, lgFileName+".json");
			string dataAsJson = string.Empty;

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                try
                {
                    // read file
                    byte[] bytes = Player.Instance.ReadFile(path);
                    dataAsJson = System.Text.Encoding.UTF8.GetString(bytes);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            else if (File.Exists(path))
            {
                dataAsJson = File.ReadAllText(path);
            }

            // On platforms other than WebGL, a missing file leaves this empty, so no keys load and
            // every lookup returns its input.
            if (dataAsJson != string.Empty)
            {
                JsonUtility.FromJsonOverwrite(dataAsJson, aLgTranslationList);
                foreach (var data in aLgTranslationList.translations)
                {
                    // Duplicate keys keep the first translation in file order; later entries with
                    // the same key are skipped.
                    if (!translations.ContainsKey(data.key))
                    {
                        translations.Add(data.key, data.traslation);
                    }
                }
            }  
		}
	}

	/// <summary>
	/// Maps each displayed translation back to its key, only for texts changed by the latest
	/// Traslate(Text[]) call.
	/// </summary>
	static IDictionary<string, string> inverseTranslations = new Dictionary<string, string>();
	public static void Traslate(Text [] scenesText){
		RestoreInitTranslationTags(scenesText); // Restauramos Textos iniciales por si se han traducido con anterioridad
		for (int i = 0; i < scenesText.Length; i++) {
			if(translations.ContainsKey(scenesText[i].text)){
				string tag = scenesText[i].text; 
				string innerTrans = Traslate(scenesText[i].text);
				scenesText [i].text = innerTrans;
				// If two keys translate to the same string, only the first key is stored, so
				// restoring turns both texts into that first key.
				if(!inverseTranslations.ContainsKey(innerTrans)){
					inverseTranslations.Add(innerTrans, tag);
				}
			}
		}
	}
	
	public static string Traslate(string text){
		return (translations.ContainsKey(text) ? translations[text] : text);		
	}	
	
	//Reestablece a etiquetas iniciales sin traducción
	static void RestoreInitTranslationTags(Text [] scenesText){
		for(int i=0; i<scenesText.Length; i++){
			if(inverseTranslations.ContainsKey(scenesText[i].text)){
				scenesText[i].text = inverseTranslations[scenesText[i].text];
			}
		}
		inverseTranslations.Clear();
	}
}
