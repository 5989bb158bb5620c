/*
 * Shows a ranking reward popup. Init sets the title and parses a token string into one cloned row
 * per reward tier under a UITable, then raises a flag so that Update repositions the table on a
 * later frame. Update also runs a small state machine: it moves from CREATED to READY_TOUCH once
 * the shadow's TweenAlpha is no longer active and enabled, and only in READY_TOUCH does a back
 * press reach Close. Close plays the popup's UIPlayTween, and Closed destroys the object if the
 * shadow alpha has dropped below 0.1.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ScriptPopupRanking_Detail : MonoBehaviour {
    public enum ROW_TYPE {
        ITEM,
        MSG,
        VISIT,
    }
    public struct item_obj {
        public ROW_TYPE type;
        public string mail_id;
        public DateTime date;
        public bool is_new;
        public string sander_id;
        public string sander_nick;
        public string title;
        public string text;
        public string attach;
    }
    // UI 상태
    public enum UI_STATE {
        CREATED,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED,
    }

    /// <summary>
    /// Set by Parsing_Info so that Reposition and ResetPosition run in Update after the rows have
    /// been parented; it is cleared before use, so the layout pass runs once per parse.
    /// </summary>
    private bool m_tableinfoRepaint;

    public UI_STATE m_UI_SATATE;
    public UILabel m_titleLabel;
    public GameObject m_sprite_shadow;
    public GameObject m_info_panel;
    public GameObject m_info_table;
    /// <summary>
    /// Template row that Start hides; each tier is a clone of it, so the clones are activated
    /// explicitly after they are parented.
    /// </summary>
    public GameObject m_row_info;
    void Start() {
        m_UI_SATATE = UI_STATE.CREATED;
        m_row_info.SetActive(false);
    }
    /// <summary>
    /// _info must follow the token layout that Parsing_Info reads.
    /// </summary>
    public void Init(string _title,string _info) {
        m_titleLabel.GetComponent<UILabel>().text = _title;
        Parsing_Info(_info);
    }

    void Update() {
        if (m_tableinfoRepaint) {
            m_tableinfoRepaint = false;
            m_info_table.GetComponent<UITable>().Reposition();
            m_info_panel.GetComponent<UIScrollView>().ResetPosition();
        }
        switch (m_UI_SATATE) {
            case UI_STATE.CREATED: {
                    //연출이 끝난경우
                    if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                    }
                    break;
                }
            case UI_STATE.READY_TOUCH: {
                    break;
                }
        }
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this)) {
            Close();
        }
    }



    /// <summary>
    /// Token layout is a row count, then a type, a rank value and a comma-separated list of
    /// name:count rewards for each row, then an optional reset time. For example, count 1 followed
    /// by "A% 이내", "10" and "gold:100" gives the label "In the 10% Rank", the item table row 0 name
    /// and icon, and the count "x100".
    /// </summary>
    void Parsing_Info(string _text) {
        MSG_paser msg = new MSG_paser(_text, 0);
        m_tableinfoRepaint = true;
        string _token = msg.NextToken();
        int _length = int.Parse(_token);
        for (int i = 0; i < _length; ++i) {
            // An exception in a row is logged with its index and rethrown, so a malformed row
            // stops the remaining rows and the reset-time parse.
            try {
                
                string _type = msg.NextToken();
                string _rank = msg.NextToken();
                string[] _reward = msg.NextToken().Split(',');
                GameObject rowInfo = GameObject.Instantiate(m_row_info);
              
                // The names gold, gem and heart map to the fixed rows 0 to 2, a numeric name is
                // looked up by id in column 0, and a non-numeric unknown name is skipped. The
                // break at the end of the body means each row shows only the first reward that
                // resolves to a row.
                foreach (var item in _reward) {
                    string itemName = item.Split(':')[0];
                    // An entry without a colon throws here, and the row's catch block rethrows
                    // that exception.
                    string itemCount = item.Split(':')[1];
                    int _row = -1;
                    switch (itemName) {
                        case "gold": {
                                _row = 0;
                                break;
                            }
                        case "gem": {
                                _row = 1;
                                break;
                            }
                        case "heart": {
                                _row = 2;
                                break;
                            }
                        default: {
                                int _id = 0;
                                if (!int.TryParse(itemName, out _id)) {
                                        continue;
                                    }
                                _row = STM.I.Table_FindRow("item", 0, _id.ToString());
                                break;
                            }
                    }
                    if (_row == -1) {
                        Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + itemName + "]}");
                        continue;
                    }
                    // An unrecognised type string falls through to the default and uses the
                    // percent wording.
                    switch (_type) {
                        case "A% 이내":
                        default: {
                                rowInfo.transform.Find("Label_순위").GetComponent<UILabel>().text = "In the " + _rank + "% Rank";
                                break;
                            }
                        case "A점 이상": {
                                rowInfo.transform.Find("Label_순위").GetComponent<UILabel>().text = _rank + " Score Higher";
                                break;
                            }
                        case "A위 이내": {
                                rowInfo.transform.Find("Label_순위").GetComponent<UILabel>().text = _rank + " Rank Higher";
                                break;
                            }
                        case "A위 이외": {
                                rowInfo.transform.Find("Label_순위").GetComponent<UILabel>().text = _rank + " Rank Lower";
                                break;
                            }
                    }
                    // Item table columns used here: 4 holds the display name, 2 the atlas resource
                    // under NguiAtlas/ and 3 the sprite name.
                    rowInfo.transform.Find("Label_아이템명").GetComponent<UILabel>().text = STM.I.Table_Text("item", 4, _row);
                    rowInfo.transform.Find("Label_갯수").GetComponent<UILabel>().text = "x" + itemCount;
                    string _atlasPath = "NguiAtlas/" + STM.I.Table_Text("item", 2, _row);
                    rowInfo.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(_atlasPath, typeof(UIAtlas)) as UIAtlas;
                    rowInfo.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, _row);
                    break;
                }
                // The clone is parented even when no reward resolved, and in that case its labels
                // keep the template's text.
                rowInfo.transform.parent = m_info_table.transform;
                rowInfo.transform.localScale = m_info_table.transform.localScale;
                rowInfo.SetActive(true);
            } catch (Exception e) {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                throw;
            }
        }

        //초기화 끝나는 시간
        try {
            // The reset time is parsed as UTC in yyyy-MM-dd-HH form and turned into a countdown
            // that shows days and hours only when they are positive and always shows minutes. For
            // example, 1 day, 3 hours and 20 minutes ahead gives "1d 3h 20m ". Any exception is
            // logged as a table without a reset.
            string date = msg.NextToken();
            if (!string.IsNullOrEmpty(date)) {
                var diff = DateTime.ParseExact(date, "yyyy-MM-dd-HH", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) - DateTime.Now;
                date = string.Empty;
                if (diff.Days > 0)
                    date += diff.Days + "d ";
                if (diff.Hours > 0)
                    date += diff.Hours + "h ";
                date += diff.Minutes + "m ";
            }
        } catch (Exception exception) {
            Debug.Log("랭킹 초기화가 없는 영구테이블:" + exception.Message);
        }
    }


    /// <summary>
    /// Calls outside READY_TOUCH return early, so repeated presses during the intro or the close
    /// animation start the tween only once.
    /// </summary>
    public void Close() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("랭킹 닫기 요청");
    }
    /// <summary>
    /// Does nothing unless the shadow alpha is below 0.1, so a call made too early leaves the popup
    /// in CLOSE_ANI.
    /// </summary>
    public void Closed() {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }
}
