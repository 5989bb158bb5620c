/*
 * Runs a PVP sample screen on top of the Net_ST network singleton. Start registers this object to
 * receive PVP replies, and the Sample_* button handlers send room-list, join, leave, message and
 * result requests through Net_ST. Replies come back through Event, which reads tokens from
 * MSG_paser in order, shows popups via STM, and writes room id, scores, enemy info and STATE into
 * the shared Net_ST.I.PVP_INFO. Update reads that shared state every frame to show or hide widgets
 * and refresh labels. Text popups return through CallBack, which forwards the typed text to the
 * send methods.
 */
using UnityEngine;

public class ScriptPVPbutton : MonoBehaviour, MonoBehaviour_Event {

    // 알림 메세지가 출력될 부모
    public GameObject m_PopupParent;
    public GameObject m_Ani_pvp;
    public GameObject m_Text_Elo_me;
    public GameObject m_Text_Elo_enemy;
    public GameObject m_Text_Nick_enemy;
    public GameObject m_Text_MoreInfo_enemy;
    public GameObject m_Panel_Battle;
    public GameObject m_Ani_Emotion;

	// Use this for initialization
	void Start () {

        // 빠른 로그인 설정 끄기
        Net_ST.I.OFF_Set_Quick_Login();

        // PVP 정보 메세지를 수신하기 위한 작업
        Net_ST.I.Regist_AlertForm_PVP( this );

        // 레이팅 텍스트는 우선 비활성화
        m_Text_Elo_me.SetActive(false);
        // Both rating labels start hidden; from then on Update shows or hides them each frame
        // according to PVP_INFO.STATE.
        m_Text_Elo_enemy.SetActive(false);
	
	}

    // NGUI 팝업의 콜백 설정을 하려면 무조건 해당 함수를 호출해줘야됨
    //////////////////////////////////////////////////////////////
    public void CallBack( string _type )
    {
        // A null or empty type ends the call with nothing sent.
        if( string.IsNullOrEmpty( _type ) == true )
        {
            return;
        }

        // 팝업창이 닫힐 때 Ok버튼에 의해 돌아오면 'ok_싫은내용|필요데이터'
        string[] _splitType = _type.Split( '|' );
        // The segment before the first '|' picks the action. For example, "ok_메세지전송|hello" gives
        // "ok_메세지전송".
        string _subClass = _splitType[0];     // 1:소분류-PVP, 2:대분류-OK버튼
        
        switch( _subClass )
        {
            // 소분류 PVP
            /////////////////////////////////////////////
            case "ok_메세지전송":

                // Substring after the first '|' keeps any later '|' characters in the payload. For
                // example, "ok_메세지전송|a|b" passes "a|b", where _splitType[1] would give only "a".
                Sample_PVP_MESSAGE( _type.Substring( _type.IndexOf( '|' ) + 1 ) );

            break;
            // Works the same way as the message case, but the payload goes to Sample_PVP_DATA,
            // which sends it with a "D|" prefix.
            case "ok_데이터전송":

                Sample_PVP_DATA( _type.Substring( _type.IndexOf( '|' ) + 1 ) );

            break;
        }
    }





    // MonoBehaviour_Event가 실행하는 콜백 함수
    /////////////////////////////////////////////
    public void Event( MSG_TYPE _msg_type, MSG_paser _msg )
    {
        // Each case first checks a leading token that names the reply kind. If it does not match,
        // the method returns and no shared state changes.
        switch( _msg_type )
        {
            // PVP의 방목록(세트 완료)
            case MSG_TYPE.PVP_ROOMS:
                
                // A "rooms" reply is followed by one token holding a comma-separated room list.
                if( _msg.NextToken() != "rooms" )
                {
                    return;
                }

                // For example, "r1,r2" shows "[r1,r2]" in the popup and selects "r1". The first id
                // is stored in m_ROOM_id before PVP_INFO.Init() runs.
                string room_ids = _msg.NextToken();                

                // 방목록 출력
                STM.I.PopupOk( this, m_PopupParent.transform, "PVP_ROOM", "[" + room_ids + "]\n중에 [" + room_ids.Split(',')[0] + "]방 선택"  );

                // 첫번째 방을 기본으로 설정
                Net_ST.I.PVP_INFO.m_ROOM_id = room_ids.Split(',')[0];

                // 방 선택에 대한 정보 초기화
                Net_ST.I.PVP_INFO.Init();
                
                break;



            // PVP의 입장에 대한 결과(별도 콜백 처리)
            case MSG_TYPE.PVP_IN:

                // An "in" reply is followed by an outcome token, and on success by the player's
                // own score.
                if( _msg.NextToken() != "in" )
                {
                    return;
                }
                
                // 입장(방 만들고, 방에 들어가는) 결과를 분기
                switch( _msg.NextToken() )
                {
                    case "ok":
                        // On "ok" the next token becomes m_ME_score. JOIN_ROOM then makes Update
                        // show the PVP animation and the player's rating label.
                        STM.I.PopupOk( this, m_PopupParent.transform, "PVP_IN", Net_ST.I.PVP_INFO.m_ROOM_id + " 방에 입장" );

                        Net_ST.I.PVP_INFO.m_ME_score = _msg.NextToken();
                        Net_ST.I.PVP_INFO.STATE = NetBattle.PVP_STATE.JOIN_ROOM;
                    break;

                    case "already":
                        // "already" differs from "ok" only in its popup text. The score and state
                        // updates are the same.
                        STM.I.PopupOk( this, m_PopupParent.transform, "PVP_IN", "이미 " + Net_ST.I.PVP_INFO.m_ROOM_id + " 방에 입장중!" );
                        
                        Net_ST.I.PVP_INFO.m_ME_score = _msg.NextToken();
                        Net_ST.I.PVP_INFO.STATE = NetBattle.PVP_STATE.JOIN_ROOM;
                    break;

                    default:
                        // Any other outcome shows a failure popup and resets the PVP info with
                        // Init.
                        STM.I.PopupOk( this, m_PopupParent.transform, "PVP_IN", Net_ST.I.PVP_INFO.m_ROOM_id + " 입장 실패" );

                        Net_ST.I.PVP_INFO.Init();
                    break;
                }

                break;



            // PVP의 퇴장에 대한 결과(별도 콜백 처리)
            case MSG_TYPE.PVP_OUT:
                
                if( _msg.NextToken() != "out" )
                {
                    return;
                }
                
                // Only an "ok" leave result is handled. Any other outcome changes nothing.
                switch( _msg.NextToken() )
                {
                    case "ok":
                        STM.I.PopupOk( this, m_PopupParent.transform, "PVP_OUT", Net_ST.I.PVP_INFO.m_ROOM_id + " 방에서 퇴장." );

                        // Leaving the room resets the PVP info, so a later toggle goes back to
                        // requesting the room list or joining, depending on what Init leaves
                        // behind.
                        Net_ST.I.PVP_INFO.Init();
                        
                    break;
                }

                break;



            // PVP의 메세지
            case MSG_TYPE.PVP_MSG:
                
                if( _msg.NextToken() != "msg" )
                {
                    return;
                }

                // The sub-kind token picks chat text, match info or the final result.
                switch( _msg.NextToken() )
                {
                    // 대전 상대와 메세지
                    case "text":

                        // Chat parsing is passed on with the same parser, so Sample_PVP_PARSE
                        // reads the tokens that come after "text".
                        Sample_PVP_PARSE( _msg );

                        break;
                    
                    // 매칭정보(키, 레이팅, 별칭, 추가정보)
                    case "match":
                    
                        // A match reply carries four tokens in a fixed order: enemy id, score,
                        // nick, and extra info.
                        Net_ST.I.PVP_INFO.m_ENEMY_id = _msg.NextToken();
                        Net_ST.I.PVP_INFO.m_ENEMY_score = _msg.NextToken();
                        Net_ST.I.PVP_INFO.m_ENEMY_nick = _msg.NextToken();
                        Net_ST.I.PVP_INFO.m_ENEMY_moreinfo = _msg.NextToken();

                        // BATTLE is the state every send method checks. In Update it also shows
                        // the battle panel and both rating labels.
                        Net_ST.I.PVP_INFO.STATE = NetBattle.PVP_STATE.BATTLE;

                        break;
                        

                    // 대전 결과
                    case "result":
                        
                        // 별칭이 지정되지 않은 경우가 있음
                        if (string.IsNullOrEmpty(Net_ST.I.PVP_INFO.m_ENEMY_nick))
                        {
                            // Filling in "Enemy" keeps the result popup from showing an empty
                            // name.
                            Net_ST.I.PVP_INFO.m_ENEMY_nick = "Enemy";
                        }
                        
                        // The outcome token is followed by "myNew,enemyNew" scores. The labels
                        // still show the old values, so for example a label of "1500" and a token
                        // of "1510,1490" display "me:1500=>1510".
                        switch( _msg.NextToken() )
                        {
                            case "win":
                                var _win_scores = _msg.NextToken().Split(',');
                                STM.I.PopupOk( this, m_PopupParent.transform, "PVP 승리!! ^-^",
                                    "me:" + m_Text_Elo_me.GetComponent<UILabel>().text + "=>" + _win_scores[0] + "\n" +
                                    Net_ST.I.PVP_INFO.m_ENEMY_nick + ":" + m_Text_Elo_enemy.GetComponent<UILabel>().text + "=>" + _win_scores[1]);
                                break;

                            case "lost":
                                var _lost_scores = _msg.NextToken().Split(',');
                                STM.I.PopupOk( this, m_PopupParent.transform, "PVP 패배!! T^T",
                                    "me:" + m_Text_Elo_me.GetComponent<UILabel>().text + "=>" + _lost_scores[0] + "\n" +
                                    Net_ST.I.PVP_INFO.m_ENEMY_nick + ":" + m_Text_Elo_enemy.GetComponent<UILabel>().text + "=>" + _lost_scores[1] );
                                break;

                            case "draw":
                                var _draw_scores = _msg.NextToken().Split(',');
                                STM.I.PopupOk( this, m_PopupParent.transform, "PVP 무승부!!",
                                    "PVP 비겼음... ㅍ_ㅍ \n me: " + m_Text_Elo_me.GetComponent<UILabel>().text + "=>" + _draw_scores[0] + "\n" +
                                    Net_ST.I.PVP_INFO.m_ENEMY_nick + ":" + m_Text_Elo_enemy.GetComponent<UILabel>().text + "=>" + _draw_scores[1] );
                                break;

                            // A cancel reads no score token.
                            case "cancel":
                                STM.I.PopupOk( this, m_PopupParent.transform, "PVP 취소!!", "PVP 없던일로 하자... ㅍ_ㅍ ?!??!!" );
                                break;
                        }
                        
                        // Init runs after every result, including cancel and unknown outcomes,
                        // which ends the battle on this side.
                        Net_ST.I.PVP_INFO.Init();

                        break;
                }

                break;
        }
    }


	// Update is called once per frame
	void Update () {
        
        // The widgets follow the shared STATE rather than replies directly, so any code that
        // changes PVP_INFO.STATE updates the screen on the next frame.
        switch( Net_ST.I.PVP_INFO.STATE )
        {
            case NetBattle.PVP_STATE.OFF:

                // Each SetActive is wrapped in a check so it is called only when the visible state
                // has to change.
                if( m_Ani_pvp.activeInHierarchy == true )
                {
                    m_Ani_pvp.SetActive( false );
                }

                if( m_Text_Elo_me.activeInHierarchy == true )
                {
                    m_Text_Elo_me.SetActive( false );
                }

                if( m_Text_Elo_enemy.activeInHierarchy == true )
                {
                    m_Text_Elo_enemy.SetActive( false );
                }

                if( m_Panel_Battle.activeInHierarchy == true )
                {
                    m_Panel_Battle.SetActive( false );
                }

                break;

            // JOIN_ROOM hides any emotion animation left over from an earlier battle. OFF and
            // BATTLE leave the emotion animation as it is.
            case NetBattle.PVP_STATE.JOIN_ROOM:

                if( m_Ani_pvp.activeInHierarchy == false )
                {
                    m_Ani_pvp.SetActive( true );
                }

                if( m_Text_Elo_me.activeInHierarchy == false )
                {
                    m_Text_Elo_me.SetActive( true );
                }

                if( m_Text_Elo_enemy.activeInHierarchy == true )
                {
                    m_Text_Elo_enemy.SetActive( false );
                }

                if( m_Panel_Battle.activeInHierarchy == true )
                {
                    m_Panel_Battle.SetActive( false );
                }

                if( m_Ani_Emotion.activeInHierarchy == true )
                {
                    m_Ani_Emotion.SetActive( false );
                }

                break;

            case NetBattle.PVP_STATE.BATTLE:

                if( m_Ani_pvp.activeInHierarchy == true )
                {
                    m_Ani_pvp.SetActive( false );
                }

                if( m_Text_Elo_me.activeInHierarchy == false )
                {
                    m_Text_Elo_me.SetActive( true );
                }

                if( m_Text_Elo_enemy.activeInHierarchy == false )
                {
                    m_Text_Elo_enemy.SetActive( true );
                }

                if( m_Panel_Battle.activeInHierarchy == false )
                {
                    m_Panel_Battle.SetActive( true );
                }

                break;
        }


        // Labels are rewritten only when they differ from PVP_INFO, so a score that arrives by
        // network appears within one frame.
        if( m_Text_Elo_me.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ME_score )
        {
            m_Text_Elo_me.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ME_score;
        }

        if( m_Text_Elo_enemy.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ENEMY_score )
        {
            m_Text_Elo_enemy.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ENEMY_score;
        }

        if( m_Text_Nick_enemy.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ENEMY_nick )
        {
            m_Text_Nick_enemy.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ENEMY_nick;
        }

        if( m_Text_MoreInfo_enemy.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ENEMY_moreinfo )
        {
            m_Text_MoreInfo_enemy.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ENEMY_moreinfo;
        }
	}

    // 샘플 1: PVP룸 정보 수신(콜백은 Event에)
    public void Sample_PVP_TOGGLE()
    {
        // 상태에 따라 다르게 기능하기
        if( string.IsNullOrEmpty( Net_ST.I.PVP_INFO.m_ROOM_id ) == true )
        {
            // 회선에 룸정보를 제대로 호출했는지 모르므로 한 번만 시도 후 그냥 포기
            Net_ST.I.Pvp_rooms( this );

            // If no room id is stored yet, a press only requests the room list. The reply in Event
            // then stores the first room, so the next press can join.
            return;
        }

        // With a room chosen, one button cycles through the states: OFF joins, JOIN_ROOM leaves,
        // and BATTLE opens the message popup.
        switch( Net_ST.I.PVP_INFO.STATE )
        {
            case NetBattle.PVP_STATE.OFF:
                // Joining sends the stored room id together with Net_ST.I.m_FLAG.
                Net_ST.I.Pvp_in( this, Net_ST.I.PVP_INFO.m_ROOM_id, Net_ST.I.m_FLAG );
                break;

            case NetBattle.PVP_STATE.JOIN_ROOM:
                Net_ST.I.Pvp_out( this );
                break;

            case NetBattle.PVP_STATE.BATTLE:
                Sample_SEND_MESSAGE();
                break;
        }
    }

    // 샘플 2: 메세지 송신 입력창
    public void Sample_SEND_MESSAGE()
    {
        // PVP상태가 매칭이 된 경우에만 실행
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            // Outside BATTLE no popup opens.
            return;
        }

        // 입력상자에 대한 팝업 호출
        STM.I.PopupText( this, m_PopupParent.transform, "CallBack", "ok_메세지전송", "게임메세지 전송", string.Empty, "상대에게 보낼 메세지를 기입~♡", true );
    }

    // 샘플3 게임정보 송신
    public void Sample_SEND_DATA()
    {
        // PVP상태가 매칭이 된 경우에만 실행
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        // 입력상자에 대한 팝업 호출
        STM.I.PopupText( this, m_PopupParent.transform, "CallBack", "ok_데이터전송", "게임정보 전송", string.Empty, "상대에게 보낼 정보를 기입~☆", true );
    }

    // 샘플4: 선언한 승패 작업
    public void Sample_PVP_WIN()
    {
        // A result is only sent during a matched battle.
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        // Event receives the server's result reply as PVP_MSG "result", which shows the score
        // change and resets the info.
        Net_ST.I.Pvp_end( this, PVP_RESULT.win, "서버측에 남길 승리에 대한 자료" );
    }

    public void Sample_PVP_LOST()
    {
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        Net_ST.I.Pvp_end( this, PVP_RESULT.lost, "서버측에 남길 패배에 대한 자료" );
    }

    public void Sample_PVP_DRAW()
    {
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        Net_ST.I.Pvp_end( this, PVP_RESULT.draw, "서버측에 남길 패배에 대한 자료" );
    }

    public void Sample_PVP_CANCEL()
    {
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        Net_ST.I.Pvp_end( this, PVP_RESULT.cancel, "서버측에 남길 패배에 대한 자료" );
    }

    // 샘플5: 감정표현 전송 작업(클릭된 객체의 이름을 참조)
    public void Sample_PVP_EMOTION( GameObject _sender )
    {
        // PVP상태가 매칭이 된 경우에만 실행
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        // The sender's object name must contain exactly one comma. For example, an object named
        // "emo,3" sends "E|3".
        if( _sender.name.Split(',').Length != 2 )
        {
            return;
        }

        Net_ST.I.Pvp_msg( this, "E|" + _sender.name.Split(',')[1] );
    }

    public void Sample_PVP_MESSAGE( string _msg )
    {
        // PVP상태가 매칭이 된 경우에만 실행
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        // The "E", "M" and "D" prefixes are the same letters Sample_PVP_PARSE switches on when a
        // message arrives.
        Net_ST.I.Pvp_msg( this, "M|" + _msg );
    }

    public void Sample_PVP_DATA( string _data )
    {
        // PVP상태가 매칭이 된 경우에만 실행
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        Net_ST.I.Pvp_msg( this, "D|" + _data );
    }


    public void Sample_PVP_PARSE( MSG_paser _msg )
    {
        // PVP상태가 매칭이 된 경우에만 실행
        if( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE )
        {
            return;
        }

        // 분류값 취득(감정표현, 메세지 기타)
        switch( _msg.NextToken() )
        {
            case "E":
                m_Ani_Emotion.SetActive( true );
                // The number token picks the animation as an offset from 40001. For example, "3"
                // plays 40004. A token that is not a number makes int.Parse throw.
                m_Ani_Emotion.GetComponent<AF_SPRITE_ANI>().SetAnimation( 40001 + int.Parse( _msg.NextToken() ) );
            break;

            case "M":
                // A received chat message appears as an OK popup.
                STM.I.PopupOk( this, m_PopupParent.transform, "적이 보낸 메세지", _msg.NextToken() );
            break;

            case "D":
                // Received data is only shown in a popup; it is not stored in PVP_INFO.
                STM.I.PopupOk( this, m_PopupParent.transform, "적이 보낸 데이터", _msg.NextToken() );
            break;
        }
    }
}
