using UnityEngine;

public class ItemManager : MonoBehaviour {
    public ItemManager() {
    }
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
