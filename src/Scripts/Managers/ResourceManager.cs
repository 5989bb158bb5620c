/*
 * Loads and saves binary-serialized data under a Contents/ folder resolved through PathHelper,
 * optionally passing the bytes through EncryptionHelper, and fetches text or textures from URLs as
 * coroutines. The text load and save methods wrap the generic LoadFile and SaveFile in exception
 * handling, so their callers get null or false instead of an exception. The download coroutines
 * report through a request object: a caller yields on the coroutine, then reads IsLoaded and the
 * Text or Texture2D field.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

public class ResourceManager : MonoBehaviour
{
	/// <summary>
	/// Prefix joined in front of every relative path given to LoadFile and SaveFile, so
	/// "Data/a.csv" becomes "Contents/Data/a.csv" before PathHelper sees it.
	/// </summary>
	public const string RootPath = "Contents/";

	//------------------------------------------
	// Prefab
	//------------------------------------------
	public GameObject LoadPrefab(string prefabPath)
	{
		// Resources.Load returns null when no asset exists at the path; the path is relative to a
		// Resources folder and carries no file extension.
		return Resources.Load<GameObject>(prefabPath);
	}

	//------------------------------------------
	// Content
	//------------------------------------------
	public string LoadText(string filePath, bool decrypt = true)
	{
		return LoadTextInFile(filePath, decrypt);
	}

	//------------------------------------------
	// File
	//------------------------------------------
	public string LoadTextInFile(string filePath, bool decrypt = true)
	{
		try
		{
			return LoadFile<string>(filePath, decrypt);
		}
		catch (System.Exception ex)
		{
			// A failed plain read is retried once with decryption on; the retry passes true, so it
			// cannot recurse again, and only its failure is logged before null comes back.
			if (!decrypt)
			{
				return LoadTextInFile(filePath, true);
			}
			Debug.LogWarning("Contents LoadText Failed: " + ex);
		}
		return null;
	}

	public T LoadFile<T>(string filePath, bool decrypt = true)
	{
		filePath = PathHelper.GetPersistentFile(Path.Combine(RootPath, filePath));
		// When the resolved path is null or empty, nothing is read and default(T) is returned,
		// which is null for string.
		if (string.IsNullOrEmpty(filePath))
		{
			Debug.LogWarning("LoadFile : " + filePath);
			return default(T);
		}

		byte[] fileBytes = File.ReadAllBytes(filePath);
		// The flag must match the one used by SaveFile for the same file, since encryption covers
		// the whole serialized stream.
		byte[] dataBuffer = decrypt ? EncryptionHelper.Decrypt(fileBytes) : fileBytes;

		BinaryFormatter binaryFormatter = new BinaryFormatter();
		using (MemoryStream ms = new MemoryStream(dataBuffer))
		{
			// The cast throws when the stored object is not a T, and nothing here catches it, so
			// callers such as LoadTextInFile handle the exception.
			return (T)binaryFormatter.Deserialize(ms);
		}
	}

	public bool SaveContentsText(string filePath, string text, bool encrypt = true)
	{
		return SaveTextInFile(filePath, text, encrypt);
	}

	public bool SaveTextInFile(string filePath, string text, bool encrypt = true)
	{
		try
		{
			return SaveFile(filePath, text, encrypt);
		}
		catch (System.Exception ex)
		{
			Debug.Log("SaveContentsText Error! : " + filePath + '\n' + ex);
		}
		return false;
	}

	public bool SaveFile<T>(string filePath, T data, bool encrypt = true)
	{
		try
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			byte[] saveData;
			using (MemoryStream ms = new MemoryStream())
			{
				binaryFormatter.Serialize(ms, data);
				saveData = encrypt ? EncryptionHelper.Encrypt(ms.ToArray()) : ms.ToArray();
			}

			string saveFile = Path.Combine(RootPath, filePath);
			// Backslashes become forward slashes, so a path joined by Path.Combine on Windows
			// still reaches PathHelper.SaveData with / separators; its bool becomes the result.
			return PathHelper.SaveData(saveFile.Replace("\\", "/"), saveData);
		}
		catch (System.Exception ex)
		{
			Debug.Log("SaveFile Error! : " + filePath + '\n' + ex);
		}
		return false;
	}

	//------------------------------------------
	// Download
	//------------------------------------------
	public IEnumerator ProcessDownloadFile(DownloadRequest request, float timeout = 60.0f)
	{
		// Fields are reset first so a reused request shows no stale text; an empty Url ends the
		// coroutine with IsLoaded still false, while the error and timeout exits set it true and
		// leave Text empty.
		request.IsLoaded = false;
		request.Text = string.Empty;

		if (string.IsNullOrEmpty(request.Url))
		{
			Debug.Log("url is null");
			yield break;
		}

		Debug.Log("downloading... :: " + request.Url);
		// The deadline uses unscaled time so Time.timeScale does not stretch it: with timeout 60
		// started at unscaledTime 12, polling stops once unscaledTime passes 72.
		float targetTime = Time.unscaledTime + timeout;

		using (WWW downloader = new WWW(request.Url))
		{
			while (!downloader.isDone)
			{
				if (downloader.error != null)
				{
					Debug.Log("ProcessDownloadFile WWW ERROR :: " + downloader.error);
					request.IsLoaded = true;
					yield break;
				}

				if (targetTime < Time.unscaledTime)
				{
					Debug.Log("ProcessDownloadFile WWW ERROR :: timeout");
					request.IsLoaded = true;
					yield break;
				}

				yield return null;
			}

			// An error can appear on the same frame isDone turns true, so it is checked once more
			// after the loop.
			if (downloader.error != null)
			{
				Debug.Log("ProcessDownloadFile WWW ERROR :: " + downloader.error);
				request.IsLoaded = true;
				yield break;
			}

			request.Text = downloader.text;
			request.IsLoaded = true;
		}
	}

	public IEnumerator ProcessLoadTextureFromUrl(Texture2DRequest request)
	{
		request.IsLoaded = false;
		request.Texture2D = null;

		if (string.IsNullOrEmpty(request.Url))
		{
			Debug.Log("url is null");
			yield break;
		}

		Debug.Log("downloading... :: " + request.Url);

		using (UnityWebRequest downloader = new UnityWebRequest(request.Url))
		{
			// Passing true keeps the downloaded texture readable from scripts.
			var texDl = new DownloadHandlerTexture(true);
			downloader.downloadHandler = texDl;

			yield return downloader.Send();

			// On error Texture2D stays null while IsLoaded is still set true, so callers must
			// check Texture2D, not IsLoaded, to learn whether it worked.
			if (!downloader.isError)
			{
				request.Texture2D = texDl.texture;
				request.IsLoaded = true;

				yield break;
			}

			request.IsLoaded = true;
		}
	}
}
