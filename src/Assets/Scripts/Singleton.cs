using UnityEngine;

// The live T of the scene (registered in Awake), else a new GameObject holding one (kept across scenes).
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				GameObject obj = new GameObject(typeof(T).Name);
				_instance = obj.AddComponent<T>();
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	// A subclass that declares its own Awake must call base.Awake().
	protected virtual void Awake() {
		if (_instance == null) {
			_instance = this as T;
		}
	}
}
