/*
 * Static helpers for game progress, localization, screen sizing and files. Progress checks read
 * per-level integers from PlayerPrefs under keys built from room and level numbers. Localization
 * loads an XML resource for the system or debug language into a table, which GetLocalizedString
 * loads on first use. Other helpers cover camera sizing from the screen ratio, array searches, PNG
 * sprites from streaming assets, a stored device identifier and a string encoding of string-to-int
 * dictionaries. LoadLocalizationData also sets appLanguage, which IsAppLanguageAsian reads, so
 * that check needs localization loaded first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Globalization;
using System.IO;

public class Utils
{
    private static Hashtable _localizationData;
    public static string appLanguage = null;

    /// <summary>
    /// True only if levels 1 to 20 of the room all have a stored state of at least pLevelState; one
    /// missing key makes it false. Room 3, level 7 uses the key c3-7.
    /// </summary>
    public static bool CheckStateLevelsOfRoom(string pRoom, LevelState pLevelState)
    {
        for (int i = 1; i < 21; i++)
        {
            string levelKey = "c" + pRoom + "-" + i;
            if (!PlayerPrefs.HasKey(levelKey) || PlayerPrefs.GetInt(levelKey) < (int)pLevelState) return false;
        }
        return true;
    }

    /// <summary>
    /// Counts only consecutive keys from e1 up to the first missing one, so a gap ends the scan; e1
    /// and e2 at PASSED_4 with e3 missing give 2.
    /// </summary>
    public static bool CheckIfMedalForLevelsCollected(int pPuzzleCount)
    {
        int i = 1;
        int medalCount = 0;

        while (true)
        {
            string levelKey = "e" + i;
            if (!PlayerPrefs.HasKey(levelKey)) break;

            if (PlayerPrefs.GetInt(levelKey) == (int)LevelState.PASSED_4) medalCount++;

            i++;
        }

        return (medalCount >= pPuzzleCount);
    }

    /// <summary>
    /// Replaces any earlier table. A language name outside LanguagesList falls back to English, and
    /// the chosen name must match a resource under localization.
    /// </summary>
    public static void LoadLocalizationData()
    {
        _localizationData = new Hashtable();
        string filename = Application.systemLanguage.ToString();
        if (InitGame.DEBUG && InitGame.Instance && InitGame.Instance.languageDebug != LanguagesList.None) filename = InitGame.Instance.languageDebug.ToString();
        if (!Enum.IsDefined(typeof(LanguagesList), filename)) filename = LanguagesList.English.ToString();

        appLanguage = filename;

        TextAsset textAsset = (TextAsset)Resources.Load("localization/" + filename, typeof(TextAsset));

        XmlDocument xmldoc = new XmlDocument();
        xmldoc.LoadXml(textAsset.text);

        XmlNodeList nodeList = xmldoc.GetElementsByTagName("loc");
        foreach (XmlNode node in nodeList)
        {
            float newLineSpace = 0;
            // Parsed with the invariant culture so a decimal point reads the same on every device
            // locale; without the attribute the spacing stays 0.
            if (node.Attributes["lineSpace"] != null) newLineSpace = (float)Convert.ToDouble(node.Attributes["lineSpace"].Value, CultureInfo.InvariantCulture);
            string newText = node.Attributes["text"].Value.Replace("jopajopa", "\n");

            // Hashtable.Add throws on a repeated name, so each loc name must be unique in the
            // file. The last argument is true whenever an arial attribute exists, whatever its
            // value.
            _localizationData.Add(node.Attributes["name"].Value, new LocalizationItem(newText, newLineSpace, (node.Attributes["arial"] != null)));
        }
    }

    public static LocalizationItem GetLocalizedString(string __key)
    {
        if (_localizationData == null) LoadLocalizationData();
        // Unknown keys return a fresh item whose text is the key itself, so callers get the key
        // back instead of an error.
        if (_localizationData[__key] == null)
        {
            var new_li = new LocalizationItem();
            new_li.text = __key;

            return new_li;
        }
        return (LocalizationItem)_localizationData[__key];
    }

    public static float GetSizeForCamera()
    {
        // Divides a fixed constant by the width-to-height ratio, so wider screens get a smaller
        // value, then clamps it to the bounds in Constants.
        float s = 8.195556f / ((float)Screen.width / (float)Screen.height);
        return Mathf.Clamp(s, Constants.MIN_FOR_CAMERA, Constants.MAX_FOR_CAMERA);
    }

    public static bool IsNeedToScaleBackgrounds()
    {
        if ((float)Screen.width / (float)Screen.height > 1.78f) return true;
        return false;
    }

    public static bool IsArrayContainsGameObject(GameObject pObject, GameObject[] pArray)
    {
        foreach (GameObject go in pArray)
        {
            if (go == pObject) return true;
        }

        return false;
    }

    public static void NullObjectInArray(GameObject pObject, GameObject[] pArray)
    {
        for (int i = 0; i < pArray.Length; i++)
        {
            // Clears every match in place, not only the first; the array keeps its length.
            if (pArray[i] == pObject) pArray[i] = null;
        }
    }

    public static int HowMuchScullsEarned()
    {
        int result = 0;
        int iRoom = 1;
        bool break_anyway = false;

        while (true)
        {
            // Rooms are scanned from 1 until the first missing level key. The room holding that
            // gap still adds its earlier levels. PASSED_1 scores 1, PASSED_2 scores 2, and any
            // better state scores 3.
            for (int i = 1; i < 21; i++)
            {
                string levelKey = "c" + iRoom + "-" + i;
                if (!PlayerPrefs.HasKey(levelKey))
                {
                    break_anyway = true;
                    break;
                }
                LevelState level_state = (LevelState)PlayerPrefs.GetInt(levelKey);
                if (level_state > LevelState.OPENED)
                {
                    result += (level_state == LevelState.PASSED_1) ? 1 : (level_state == LevelState.PASSED_2) ? 2 : 3;
                }
            }

            // Set inside the level loop, whose break leaves only that loop, so the room loop must
            // stop here.
            if (break_anyway) break;
            iRoom++;
        }

        Debug.Log("Total sculls earned: " + result);
        return result;
    }

    public static Sprite GetSpriteFromPng(string pName, int width, int height)
    {
        string filePath = GetPathForLoadFromFile(pName);

        if (File.Exists(filePath))
        {
            byte[] bytes = File.ReadAllBytes(filePath);
            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            texture.LoadImage(bytes);
            texture.name = Path.GetFileNameWithoutExtension(pName);

            return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            return null;
        }
    }

    public static string GetPathForLoadFromFile(string pName)
    {
        string extensionName = pName + ".png";
        string filePath = string.Empty;

        // On Android the bytes are fetched through a web request and copied to a file under
        // persistentDataPath, whose path is returned; every call writes the same file.
        if (Application.platform == RuntimePlatform.Android)
        {
            string destination = System.IO.Path.Combine(Application.streamingAssetsPath, extensionName);
            WWW www = new WWW(destination);
            // Blocks until the request completes, since the caller needs the file path
            // synchronously.
            while (!www.isDone) { }
            filePath = Application.persistentDataPath + "/" + "db";
            File.WriteAllBytes(filePath, www.bytes);
            www.Dispose();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filePath = Path.Combine(Path.Combine(Application.streamingAssetsPath, ""), extensionName);
        }
        else
        {
            filePath = Path.Combine(Path.Combine(Application.streamingAssetsPath, ""), extensionName);
        }

        return filePath;
    }

    public static int ObjectIndexInArray(string[] pArray, string pObject)
    {
        int index = -1;
        for (int i = 0; i < pArray.Length; i++)
        {
            if (pArray[i] == pObject)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    public static bool IsAppLanguageAsian()
    {
        if (appLanguage == LanguagesList.Turkish.ToString() ||
            appLanguage == LanguagesList.Japanese.ToString() ||
            appLanguage == LanguagesList.ChineseSimplified.ToString() ||
            appLanguage == LanguagesList.ChineseTraditional.ToString() ||
            appLanguage == LanguagesList.Russian.ToString() ||
            appLanguage == LanguagesList.Arabic.ToString()
            )
        {
            return true;
        }

        return false;
    }

    public static string getNumOfThis()
    {
        // A random GUID is created and saved once, so later calls on this install return the same
        // string.
        if (!PlayerPrefs.HasKey("HASH_DEVICE_KEY"))
        {
            System.Guid temp = System.Guid.NewGuid();
            PlayerPrefs.SetString("HASH_DEVICE_KEY", temp.ToString());
            PlayerPrefs.Save();
        }

        string resString = PlayerPrefs.GetString("HASH_DEVICE_KEY");

        return resString;
    }

    public static Dictionary<string, int> GetDictFromString(string pString)
    {
        // string: item1#123$item2#543
        Dictionary<string, int> answer = new Dictionary<string, int>();
        // Input of length 0 or 1 gives an empty dictionary; empty segments are skipped and a
        // repeated name keeps its last value. For example, a#1$b#2$ gives a=1 and b=2.
        if (pString.Length > 1)
        {
            string[] arr1 = pString.Split('$');
            foreach (string tempStr in arr1)
            {
                if (tempStr.Length > 0)
                {
                    string[] arr2 = tempStr.Split('#');
                    answer[arr2[0]] = Convert.ToInt32(arr2[1]);
                }
            }
        }

        return answer;
    }

    public static string GetStringFromDict(Dictionary<string, int> pDict)
    {
        string answer = string.Empty;

        foreach (KeyValuePair<string, int> p in pDict)
        {
            string temp = p.Key + "#" + p.Value;
            // Each pair ends with a $, so the result carries a trailing separator, which
            // GetDictFromString skips as an empty segment.
            answer += temp + "$";
        }

        return answer;
    }
}
