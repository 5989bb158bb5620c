/*
 * Request holders pairing a URL with a loaded flag and a result, texture or text, that other code
 * fills in.
 */
using System;
using UnityEngine;

public class Texture2DRequest : IDisposable {
	public bool IsLoaded;
	public Texture2D Texture2D;
	public readonly string Url;

	public Texture2DRequest(string url) {
		this.Url = url;
	}

	/// <summary>
	/// Destroys the texture only when a URL was given.
	/// </summary>
	public void Dispose() {
		if (Url != null && Texture2D != null) {
			UnityEngine.Object.DestroyImmediate(Texture2D);
			Texture2D = null;
		}
	}
}

public class DownloadRequest {
	public bool IsLoaded;
	public string Text;
	public readonly string Url;

	public DownloadRequest(string url) {
		this.Url = url;
	}
}
