using System.Collections;

public interface IAuthBase {
	bool IsAuth();
	string GetId();
	IEnumerator ProcessAuth(AuthResult authResult);
	IEnumerator ProcessGetSocialInfo(SocialInfo info);
	void LogoutAuth();
}
