using UnityEngine;

public class StarCountLabel : MonoBehaviour {
	public UILabel starLabel;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		starLabel.text = Net_ST.I.INVEN_GEM.ToString();
	}
}
