using UnityEngine;

// The live T of the scene (registered in Awake), else a new GameObject holding one (kept across scenes).
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;
	static bool _made;		// _instance is the one made here, not a scene's

	public static T Instance {
		get {
			if (_instance == null) {
				GameObject obj = new GameObject(typeof(T).Name);
				_instance = obj.AddComponent<T>();
				_made = true;
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	// A subclass that declares its own Awake must call base.Awake().
	// A scene's T takes the place of one made by Instance in another scene (e.g. GameManager.Instance asked in the lobby).
	protected virtual void Awake() {
		if (_instance == null || _made && _instance != this) {
			if (_instance != null) {
				Destroy(_instance.gameObject);
			}
			_instance = this as T;
			_made = false;
		}
	}
}
