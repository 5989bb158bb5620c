using System.IO;
using UnityEngine;

public static class PathHelper
{
	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	// Full path of a file under persistentDataPath, or empty when there is none.
	public static string GetPersistentFile(string relativePath)
	{
		string fullPath = Path.Combine(persistentDataPath, relativePath);
		return File.Exists(fullPath) ? fullPath : string.Empty;
	}

	public static bool SaveData(string relativePath, byte[] data)
	{
		try
		{
			string fullPath = Path.Combine(persistentDataPath, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
			File.WriteAllBytes(fullPath, data);
			return true;
		}
		catch (System.Exception ex)
		{
			Debug.Log("SaveData Error! : " + relativePath + '\n' + ex);
		}
		return false;
	}
}
