/*
 * Keeps game values as strings in an in-memory dictionary and persists them through LoopWrapper as
 * a single file. The Save* setters and ClearSaveFile change only memory. SaveGame writes the
 * serialized dictionary and LoadGame replaces it with the parsed file, and both touch the file
 * only when LoopWrapper reports the save system as initialized.
 */
using System.Collections.Generic;
using System.Linq;

public class SaveMgr : Singleton<SaveMgr> 
{
    private Dictionary<string, string> saveDict = new Dictionary<string, string>();
    private string fileName = "badass.sav";
	public void SaveGame()
	{
		if (Singleton<LoopFramework.LoopWrapper>.Instance.IsSaveGameInit())
		{
			Singleton<LoopFramework.LoopWrapper>.Instance.Save(fileName, ConvertDictToString(saveDict));
		}
	}

	private string ConvertDictToString(Dictionary<string,string> dict)
	{
		string str = string.Empty;
		if (dict != null)
		{
			// Serializes the dictionary as key=value pairs joined by ';', so {a:1, b:x} becomes
			// 'a=1;b=x'. Keys and values therefore must not contain ';' or '='.
			str = string.Join(";", dict.Select(m => m.Key + "=" + m.Value).ToArray());
		}
		return str;
	}

	public void SaveInt(string key, int value)
	{
		if (saveDict != null)
		{
			if (saveDict.ContainsKey(key))
			{
				saveDict[key] = value.ToString();
			}
			else
			{
				saveDict.Add(key, value.ToString());
			}
		}
	}

	public void SaveString(string key, string value)
	{
		if (saveDict != null)
		{
			if (saveDict.ContainsKey(key))
			{
				saveDict[key] = value;
			}
			else
			{
				saveDict.Add(key, value);
			}
		}
	}

	public void SaveFloat(string key, float value)
	{
		if (saveDict != null)
		{
			if (saveDict.ContainsKey(key))
			{
				saveDict[key] = value.ToString();
			}
			else
			{
				saveDict.Add(key, value.ToString());
			}
		}
	}

	public void LoadGame()
	{
		string sStr = string.Empty;
		if (Singleton<LoopFramework.LoopWrapper>.Instance.IsSaveGameInit()){
            sStr = Singleton<LoopFramework.LoopWrapper>.Instance.Load(fileName);
        }
		// If the save system is not initialized, the empty string yields an empty dictionary and
		// discards the values already in memory.
		saveDict = ConvertStringToDict(sStr);
	}

	private Dictionary<string,string> ConvertStringToDict(string value)
	{
		Dictionary<string,string> dict = new Dictionary<string, string>();
		if (value.Length > 0)
		{
			// The trailing ';' is trimmed before splitting, and each pair is split on '=' into key
			// and value. A repeated key makes Add throw ArgumentException.
			string[] keyValues = value.TrimEnd(';').Split(';');
			foreach (var keyValue in keyValues)
			{
				string[] kvPair = keyValue.Split('=');
				dict.Add(kvPair[0], kvPair[1]);
			}
		}
		return dict;
	}

	public int GetInt(string key)
	{
		if (saveDict != null && saveDict.ContainsKey(key))
		{
			// int.Parse throws FormatException when the stored text is not an integer, such as a
			// value written with SaveString.
			return int.Parse(saveDict[key]);
		}
		// Missing keys give -1, here and -1f in GetFloat, so a stored -1 looks the same as no
		// value.
		return -1;
	}

	public string GetString(string key)
	{
		if (saveDict != null && saveDict.ContainsKey(key))
		{
			return saveDict[key];
		}
		return string.Empty;
	}

	public float GetFloat(string key)
	{
		if (saveDict != null && saveDict.ContainsKey(key))
		{
			return float.Parse(saveDict[key]);
		}
		return -1f;
	}

	public void ClearSaveFile()
	{
		if (saveDict != null)
		{
			// Only the in-memory values are cleared; the file keeps its contents until the next
			// SaveGame.
			saveDict.Clear ();
		}
	}
}
