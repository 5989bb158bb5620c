using UnityEngine;

public class TempLoader : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Singleton<GameManager>.Instance.GameStart("2");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
