/*
 * Profile texture holder whose coroutine yields every frame until IsLoaded becomes true.
 */
using System.Collections;
using UnityEngine;

public class ProfileTextureRequest {
	public bool IsLoaded;
	public Texture2D Texture2D;
	
	public IEnumerator ProcessWaitForLoad() {
		while (!IsLoaded) {
			yield return null;
		}
	}
}
