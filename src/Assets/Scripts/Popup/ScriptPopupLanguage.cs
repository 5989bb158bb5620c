/*
 * Lists the languages in a scrolling table and, when one is picked, stores it and asks for a
 * restart. Start hides the row template and calls SetLayout, which clones one row per TABLE_LANG_X
 * value. Each row's label comes from the "lang" table, and two dictionaries record each row's
 * label and enum name. ClickLang reads those dictionaries to set and save Net_ST.I.m_LANG, then
 * shows a popup whose OK reloads "CiScene". Update keeps the list panel drawn above this one and
 * repositions the table after a rebuild. It also uses the same shadow-tween unlock and
 * READY_TOUCH-gated Close as the other popups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class ScriptPopupLanguage : MonoBehaviour, MonoBehaviour_Event {

    public enum UI_STATE
    {
        CREATED, READY_TOUCH, CLOSE_ANI, CLOSED
    }
    

    public UI_STATE			m_UI_SATATE = UI_STATE.CREATED;

    public GameObject       m_sprite_shadow;
    public GameObject       m_lang_item_panel;
    public GameObject       m_lang_item_table;

    public GameObject       m_RowBase_item;

    /// <summary>
    /// SetLayout sets this flag and the next Update clears it, so the table is repositioned once
    /// after the rows exist.
    /// </summary>
    private bool m_tableRepaint;

    Dictionary<GameObject, string> m_dic_Items = new Dictionary<GameObject, string>();
    Dictionary<GameObject, string> m_dic_ids = new Dictionary<GameObject, string>();

    void Start ()
    {
        m_UI_SATATE = UI_STATE.CREATED;

        // Only clones are shown; the hidden template is what SetLayout copies.
        m_RowBase_item.SetActive(false);

        
        SetLayout();
        
    }



    //버튼 클릭시 상호작용 관련 제가 사용하는 함수입니다 건들지 마세요
    //---------------------------------------------------------------------
    public void CallBack (string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {
        case "ok_CI페이지로이동":
            SceneManager.LoadScene("CiScene");
            break;
        }
    }
    //---------------------------------------------------------------------


    void Update()
    {
        // Keeps the list panel's depth above this panel's: if both are 10, the list becomes 11.
        if (GetComponent<UIPanel>().depth >= m_lang_item_panel.GetComponent<UIPanel>().depth) m_lang_item_panel.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;

        //리스트 갱신이 필요한지 체크
        if (m_tableRepaint == true)
        {
            m_tableRepaint = false;
            m_lang_item_table.GetComponent<UITable>().Reposition();
            m_lang_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                //UI 표시가 완료되었는지 감시해서 터치이벤트 받음
                if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;

            case UI_STATE.READY_TOUCH:
                break;
        }

        if (m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            if (STM.I.Is_PRESS_BACK(this))
            {
                Close();
                return;
            }
        }
    }




    public void SetLayout()
    {
        m_tableRepaint = true;

        // Removes the rows from any earlier build so rebuilding does not duplicate them.
        foreach (GameObject target in m_dic_Items.Keys)
        {
            target.SetActive(false);
            Destroy(target);
        }
        m_dic_Items.Clear();
        m_dic_ids.Clear();

        //나라 언어 목록 구하기
        try
        {
            foreach (TABLE_LANG_X element in Enum.GetValues(typeof(TABLE_LANG_X)))
            {
                // The enum value selects the column, and row 0 holds the language's display name.
                string tmp_lang = STM.I.Table_Text("lang", (int)element, 0);

                GameObject temp = Instantiate(m_RowBase_item) as GameObject;
                temp.transform.parent = m_lang_item_table.transform;
                temp.transform.localScale = m_lang_item_table.transform.localScale;
                temp.name = "Item_" + (int)element;

                temp.transform.GetChild(0).GetComponent<UILabel>().text = tmp_lang;
                
                // Keys are the clones themselves, so ClickLang must receive one of these rows; any
                // other object throws KeyNotFoundException.
                m_dic_Items.Add(temp, tmp_lang);
                m_dic_ids.Add(temp, element.ToString());

                temp.SetActive(true);
            }

        }
        catch (Exception e)
        {
            // Rows added before a failure stay in the table and the dictionaries.
            Debug.LogError("SetLayout 에러:" + e.Message);
        }
    }

    public void ClickLang(GameObject _select)
    {
        STM.I.Lang_X = -1;
        // The saved language code is the enum member's name in lower case.
        Net_ST.I.m_LANG = m_dic_ids[_select].ToLower();
        Net_ST.I.SAVETEXT("SELECT_LANG", Net_ST.I.m_LANG);

        // The popup title is the chosen language's own label, and its OK tag makes CallBack reload
        // "CiScene".
        STM.I.PopupOk(
            this, transform,
            m_dic_Items[_select],
            "게임을 재시작 합니다.",
            "CallBack",
            "ok_CI페이지로이동");
    }
    
    /// <summary>
    /// No messages are handled by this popup.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }







    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("상점라이트 닫기 요청");
    }

    public void Closed()
    {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }


}
