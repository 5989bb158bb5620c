using UnityEngine;

public class UISpriteAdapter : MonoBehaviour {
	public UISprite parentSprite;
	public SpriteRenderer childSprite;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		AdjustSizeToParent();
	}
	public void AdjustSizeToParent(){			
		float childScale = parentSprite.width * 1.0833f;
		transform.localScale =  new Vector3(childScale,childScale,1);
	}
}
