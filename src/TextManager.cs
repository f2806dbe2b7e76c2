/*
 * Keeps one shared table of localized strings and returns them by key. The first GetInstance call
 * creates the instance and the table, then loads language files from Resources under "Languages/".
 * Each file holds JSON whose top-level key equals the file name and whose value maps text keys to
 * strings. LoadLanguage merges entries into the static table and GetText reads from it, so
 * GetInstance must run before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextManager
{
    private string _language;

    private TextManager()
    {
    }

    public string language
    {
        get
        {
            return this._language;
        }
    }

    /// <summary>
    /// Callers get the instance only through this method because the constructor is private, so the
    /// static table is always created before any load or lookup.
    /// </summary>
    public static TextManager GetInstance()
    {
        if (TextManager.instance == null)
        {
            TextManager.instance = new TextManager();
            TextManager.textTable = new Hashtable();

            // default
            instance.LoadLanguage("ChineseSimplified");

            string language = "ChineseSimplified";
            Debug.Log("Attempting to load system language: " + Application.systemLanguage.ToString());
            // special treatment for Portuguese, we use the regions BR or PT to load the proper language file
            if (language.Equals("Portuguese"))
            {
                AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
                string localeName = locale.Call<string>("toString");

                if (localeName.Equals("pt_PT"))
                {
                    language = "Portuguese_Portugal";
                }
            }
            instance.LoadLanguage(language);
        }

        return TextManager.instance;
    }

    /* 
        we get the alternative language file here
    */

    public bool LoadLanguage(string filename)
    {
        string resourcePath = "Languages/" + filename;
        TextAsset textAsset = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));
        if (textAsset == null)
        {
            Debug.Log(resourcePath + " file not found.");
            return false;
        }

        string newString = System.Text.Encoding.UTF8.GetString(textAsset.bytes);

        Dictionary<string, object> dict = textAsset.text.dictionaryFromJson();

        // The top-level JSON object must have a key equal to filename, and its value is the
        // key-to-text map for that language.
        Dictionary<string, object> myDict = (Dictionary<string, object>)dict[filename];
        if (myDict == null)
        {
            Debug.Log("Can't find language " + filename + " in file: " + filename);
            return false;
        }

        foreach (KeyValuePair<string, object> pair in myDict)
        {
            string key = pair.Key;
            string value = (string)pair.Value;

            // A null key or value stops the copy, so entries after it in the map are not loaded.
            if (key == null || value == null)
            {
                break;
            }
            // Turns escape sequences written in the file, such as \n, into the real characters.
            value = System.Text.RegularExpressions.Regex.Unescape(value);
            // Loading a second language overwrites matching keys but keeps keys that only an
            // earlier file had, so the earlier language fills any gaps.
            if (textTable.ContainsKey(key))
            {
                textTable[key] = value;
            }
            else
            {
                textTable.Add(key, value);
            }
        }
        // The strings are already copied into the table, so the asset is released.
        Resources.UnloadAsset(textAsset);
        this._language = filename;

        return true;
    }


    /*
        get text by key
    */
    public string GetText(string key)
    {
        if (TextManager.textTable.ContainsKey(key))
        {
            return (string)TextManager.textTable[key];
        }
        Debug.Log("UNKNOWN_TEXT_KEY: " + key);
        // A missing key returns this marker string rather than null, so callers can always display
        // the result.
        return "UNKNOWN_TEXT_KEY";
    }

    /// <summary>
    /// This array and languageNames run in parallel: the entry at each index is the resource file
    /// name, and the entry at the same index in the next array is its display name.
    /// </summary>
    public static string[] languages = { "English", "German", "Italian", "Spanish", "French", "Portuguese", "Dutch", "ChineseSimplified", "ChineseTraditional", "Japanese", "Russian" };
    public static string[] languageNames = { "English", "Deutsch", "Italiano", "Español", "Français", "Português", "Nederlands", "简体中文", "繁體中文", "日本語", "Русский" };

    private static TextManager instance = null;

    private static Hashtable textTable = null;
}
