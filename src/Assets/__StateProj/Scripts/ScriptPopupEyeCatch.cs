/*
 * Plays a short animation with the default banner hidden, then either loads a scene or destroys
 * itself. Init picks the animation from the publisher type and the out flag, and shows the back
 * frame only when the flag is false. Update waits until the sprite animation pauses; when a scene
 * is given, it also waits until the native ad has stopped loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScriptPopupEyeCatch : MonoBehaviour
{
    public GameObject          m_sprite;
    public GameObject          m_frame_back;

    private string             m_moveScene = null;

    void OnDestroy()
    {
        // Shows the default banner again after Start hid it.
        G.Ads.BannerAd.SetViewStateRef(true, BannerAdPositionType.Default);
    }
    //======================================================
	// 시작 끝
	//======================================================
    void Start()
	{
		G.Ads.BannerAd.SetViewStateRef(false, BannerAdPositionType.Default);
		UIPlayTween _tw = this.GetComponent<UIPlayTween>();
		_tw.Play(true);
	}
	
	void Update()
	{
		if(m_sprite.GetComponent<AF_SPRITE_ANI>().m_isPause)
		{
			if(string.IsNullOrEmpty(this.m_moveScene) == false)
			{
                // LoadScene is called every frame while the ad is loading is false; the scene
                // change then destroys this object.
                if(G.Ads.FbNativeAd.IsLoading == false)
                {
                    SceneManager.LoadScene(m_moveScene);
                }
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }


    public void Init(bool _isOut, string _moveScene = null)
    {
        switch (G.BuildSettings.PublisherType)
        {
            case PublisherType.Lanlarel:
                m_sprite.GetComponent<AF_SPRITE_ANI>().SetAnimation(_isOut ? 40003 : 40004);
                break;
            default:
                m_sprite.GetComponent<AF_SPRITE_ANI>().SetAnimation(_isOut ? 40001 : 40002);
                break;
        }
        m_frame_back.SetActive(_isOut == false);
        this.m_moveScene = _moveScene;
    }
}
