using UnityEngine;

// MainTestScene: id, name and picture of the signed-in social user.
public class SocialInfoPanel : MonoBehaviour
{
    public UILabel IdLabel;
    public UILabel NameLabel;
    public UITexture ProfileTexture;
}
