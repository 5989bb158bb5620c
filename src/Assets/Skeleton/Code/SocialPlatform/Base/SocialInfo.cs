/// <summary>
/// Player identity and profile image URL, with its texture request.
/// </summary>
public class SocialInfo {
	public string Id;
	public string Name;
	public string ProfileUrl;
	public ProfileTextureRequest ProfileRequest;

	public SocialInfo() {
	}
}
