public enum ServiceType {
	Google,
	GameCenter,
	Facebook,
}

public interface IPlatformService {
	void Init();
	bool IsAvailable();
	void OnApplicationPause(bool pauseStatus);
	ServiceType GetServiceType();
}
