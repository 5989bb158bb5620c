/*
 * Shows the social popup, which opens the platform achievements and leaderboard screens and signs
 * in first when needed. Each Show_ method checks authorization for the platform's game service
 * type; if that is missing, it runs ProcessStartAuth, which reports failures through CallBack
 * popups. The popup accepts input only after the shadow fade ends, and closes through the tween
 * and fade check.
 */
using System;
using System.Collections;
using UnityEngine;


public class ScriptPopupSocial : MonoBehaviour, MonoBehaviour_Event
{
    public enum UI_STATE
    {
        CREATED,        //창이 생성된 상태
        READY_TOUCH,    //터치를 받을수 있는상태
        CLOSE_ANI,      //창이 닫히고 있는 상태
        CLOSED //창이 닫힌상태
    };
    /// <summary>
    /// Stays CREATED until the shadow fade tween stops, then becomes READY_TOUCH, which Close
    /// requires.
    /// </summary>
    public UI_STATE m_UI_SATATE;

    public GameObject m_sprite_shadow;

    void Start()
    {        
        m_UI_SATATE     = UI_STATE.CREATED;
    }

    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case UI_STATE.READY_TOUCH:
                break;
        }
        
        //퐆업 요청 처리
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }

    /// <summary>
    /// Server messages are ignored here.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }

    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);

        // Only the part before the first '|' picks the case, so a value with appended text still
        // matches.
        var callbackType = _type.Split('|')[0];
        
        switch (callbackType)
        {
            case "ok_소셜_연동실패":
                STM.I.PopupOk(this, transform, "연결 실패", "소셜 연동에 실패했습니다.", null, null);
                break;
            case "ok_소셜_연동실패_GameCenter":
                STM.I.PopupOk(this, transform, "연결 실패", "Game Center 로그인을 해주세요.", null, null);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fills authResult through the platform auth coroutine, runs completeAction before any failure
    /// popup, and picks the Game Center message when that flag is set.
    /// </summary>
    IEnumerator ProcessStartAuth(ServiceType serviceType, Action<AuthResult> completeAction = null)
    {
        var authResult = new AuthResult();
        yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));

        if (completeAction != null)
        {
            completeAction(authResult);
        }

        if (authResult.IsSuccess == false)
        {
            if (authResult.IsGameCenterFail)
            {
                CallBack("ok_소셜_연동실패_GameCenter");
            }
            else
            {
                CallBack("ok_소셜_연동실패");
            }
        }
    }
    
    public void Show_Achievement()
    {
        Debug.Log("업적창 호출");
        // When already signed in, the screen opens at once; otherwise it opens only after a
        // successful sign-in.
        if(G.Platform.IsAuth(G.Platform.GameType))
        {
            G.Platform.Game.ShowAchievementsUi();
        }
        else
        {
            StartCoroutine(ProcessStartAuth(G.Platform.GameType, result =>
            {
                Debug.Log(string.Format("{0} 로그인:{1}", G.Platform.GameType.ToString(), result.IsSuccess));
                if (result.IsSuccess)
                {
                    G.Platform.Game.ShowAchievementsUi();
                }
            }));
        }        
    }
    /// <summary>
    /// Same sign-in-then-show flow as Show_Achievement, applied to the leaderboard screen.
    /// </summary>
    public void Show_Leaderboard()
    {
        Debug.Log("리더보드창 호출");
        if (G.Platform.IsAuth(G.Platform.GameType))
        {
            G.Platform.Game.ShowLeaderboardUi("LeaderboardId");
        }
        else
        {
            StartCoroutine(ProcessStartAuth(G.Platform.GameType, result =>
            {
                Debug.Log(string.Format("{0} 로그인:{1}", G.Platform.GameType.ToString(), result.IsSuccess));
                if (result.IsSuccess)
                {
                    G.Platform.Game.ShowLeaderboardUi("LeaderboardId");
                }
            }));
        }        
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_UI_SATATE                     = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("옵션 닫기 요청");
    }
    /// <summary>
    /// Destroys the popup only once the shadow alpha is below 0.1.
    /// </summary>
    public void Closed()
    {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE                 = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
