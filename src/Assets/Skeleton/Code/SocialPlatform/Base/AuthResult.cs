/// <summary>
/// Outcome of authentication, with a separate Game Center failure flag.
/// </summary>
public class AuthResult {
	public bool IsSuccess;
	public bool IsGameCenterFail;
}
