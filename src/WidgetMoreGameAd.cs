/*
 * Builds a horizontally auto-scrolling row of cross-promotion entries and opens a store page when
 * one is clicked. Start switches ICON_ANI to ICON on low-memory devices, registers the template
 * row and starts Check_List. Check_List fetches and caches the list when the server version
 * changes, then rebuilds the rows from the cached list in shuffled order and loads each image in
 * turn. Update waits m_stopTime seconds, then eases the table left by one row width; on arrival,
 * Swipe snaps the table back, rotates the row positions and picks the row nearest the origin for
 * sprite-strip animation. Press_URL pauses scrolling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WidgetMoreGameAd : MonoBehaviour, MonoBehaviour_Event
{
    public UISprite m_frame;
    public GameObject m_item_panel;
    public GameObject m_item_table;
    public UnityEngine.GameObject m_item_rowObj;
    /// <summary>
    /// Filled by Check_List and read by Click_URL through the clicked object's name. The template
    /// row has no entry here.
    /// </summary>
    public Dictionary<string, string> m_dicProduct = new Dictionary<string, string>();     //key,상품ID
    /// <summary>
    /// Always holds the template row under its own name, plus clones keyed "Item_0", "Item_1" and
    /// so on.
    /// </summary>
    private Dictionary<string, GameObject> m_dicRow = new Dictionary<string, GameObject>(); //key,row컨테이너 오브젝트
	public AD_TYPE m_AD_TYPE = AD_TYPE.ICON_ANI; //크로스마케팅 형태.
    public enum AD_TYPE { LONG, ICON, ICON_ANI }

    //스크롤 관련
    private bool m_tableRepaint;
    private int m_moveTarget;
    private int m_moveOrigin;
    public float m_stopTime = 4f;    //스크롤 간격
    /// <summary>
    /// Update returns early while this is positive, counting down in unscaled time. Press_URL sets
    /// it to 4.
    /// </summary>
    private float m_isScrollStop = -10f;    //현제(-)값보다 낮으면 이벤트 값과 관계없이 스크롤
    /// <summary>
    /// Seconds since the last swipe. Scrolling starts once it exceeds m_stopTime.
    /// </summary>
    private float m_dtNext = -5f;       //현제(-)값보다 낮으면 이벤트 값과 관계없이 스크롤
    private bool m_doScroll;

    //ICON_ANI 관련
    private GameObject m_item_Fst;
    private UITexture _texture;
    /// <summary>
    /// Width of one frame as a UV fraction, height/width. A 1000x100 texture gives 0.1, which is
    /// ten frames. A value of 1 means a single frame, and Update then stops animating.
    /// </summary>
    private float _f_w = 1f;
    private void Start()
    {
		// 미디엄급 기기에서 ANI_ICON 은 부하가 걸리므로, 크로스마케팅 형태를 ICON으로 바꾼다
		int memorySize = SystemInfo.systemMemorySize;
		// systemMemorySize is in megabytes, so the switch applies below 800 MB and never in the
		// Windows editor.
		if (Application.platform != RuntimePlatform.WindowsEditor && memorySize < 800
			&& m_AD_TYPE == AD_TYPE.ICON_ANI) m_AD_TYPE = AD_TYPE.ICON;
        m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);    //기본값
        m_item_rowObj.SetActive(false);

        StartCoroutine(Check_List());
    }
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }
    /// <summary>
    /// Resets the wait timer and snaps the table back to m_moveOrigin. This undoes the one-row move
    /// that Update just finished, so the rows must be rotated to keep the same picture on screen.
    /// </summary>
    private void Swipe(bool _onlyFind = false)
    {
        m_doScroll = false;m_dtNext = 0f;
        m_item_table.transform.localPosition = new Vector3(m_moveOrigin, 0, 0);
        Vector3 _vector3 = new Vector3();
        List<string> _list = m_dicRow.Keys.ToList<string>();
        
        if (!_onlyFind)
        {
            // Each row takes the position of the row before it in key order, and row 0 takes the
            // last row's saved position. Example: A, B and C at x 0, 100 and 200 become B at 0, C
            // at 100 and A at 200.
            for (int i = _list.Count - 1; i >= 0; i--)
            {
                if (i == _list.Count - 1) _vector3 = m_dicRow[_list[i]].transform.localPosition;
                m_dicRow[_list[i]].transform.localPosition = (i == 0) ? _vector3 : m_dicRow[_list[i - 1]].transform.localPosition;
            }
            // Resets the previously animated poster to its first frame before a new row is picked.
            if (m_item_Fst != null && m_AD_TYPE == AD_TYPE.ICON_ANI)
            {
                _texture = m_item_Fst.transform.Find("poster").gameObject.GetComponent<UITexture>();
                if (_texture.mainTexture != null)
                {
                    _f_w = (float)_texture.mainTexture.height / (float)_texture.mainTexture.width;
                    _texture.uvRect = new Rect(0f, 0f, _f_w, 1f);
                }
            }
        }
        m_item_Fst = null;
        // Picks the row whose position plus the table offset has the smallest squared length,
        // which is the row nearest the panel origin.
        for (int i = _list.Count - 1; i >= 0; i--)
        {
            if (m_item_Fst == null || (m_item_Fst.transform.localPosition + m_item_table.transform.localPosition).sqrMagnitude > (m_dicRow[_list[i]].transform.localPosition + m_item_table.transform.localPosition).sqrMagnitude)
            {
                m_item_Fst = m_dicRow[_list[i]];
                _texture = m_item_Fst.transform.Find("poster").gameObject.GetComponent<UITexture>();
                if(_texture.mainTexture == null) continue;
                _f_w = (float)_texture.mainTexture.height / (float)_texture.mainTexture.width;
            }
        }
    }
    void Update()
    {
        if (m_isScrollStop > 0)
        {
            m_isScrollStop -= Time.unscaledDeltaTime;
            return;
        }
        // Example: a panel 720 wide, padding 10 and a row 116 wide give an origin of -370 and a
        // target of -370 - 136 = -506. The row width comes from the template sprite, which the
        // image loaders set to 716 or 116.
        if (!m_doScroll && m_dicRow.Count > 0 && m_dtNext > m_stopTime)
        {
            m_doScroll = true;
            int _width = m_item_rowObj.GetComponent<UISprite>().width;
            int _padding = (int)m_item_table.GetComponent<UITable>().padding.x;
            m_moveOrigin = -(int)(m_item_panel.GetComponent<UIPanel>().width / 2 + _padding);
            m_moveTarget = m_moveOrigin - (_width + (_padding * 2));
        }
        else
        {
            if (m_doScroll)
            {
                // Moves a tenth of the remaining distance each frame, so the speed depends on
                // frame rate. UICenterOnChild is turned off so it does not pull the table back.
                m_item_table.transform.localPosition += (new Vector3(m_moveTarget, 0, 0) - m_item_table.transform.localPosition) / 10f;
                m_item_panel.transform.localPosition *= 0.9f;
                m_item_table.GetComponent<UICenterOnChild>().enabled = false;
                // A squared distance below 0.1 means within about 0.32 units. From 136 units at
                // 0.9 per frame, that takes about 58 frames.
                if ((m_item_table.transform.localPosition.x - m_moveTarget) * (m_item_table.transform.localPosition.x - m_moveTarget) < 0.1f) Swipe();
            }
            // Poster animation runs in this branch, both during the move and during the wait.
            m_dtNext += Time.unscaledDeltaTime;
            if (m_item_Fst != null && m_AD_TYPE == AD_TYPE.ICON_ANI)
            {
                if(_f_w == 1f) m_item_Fst = null;
                else _texture.uvRect = new Rect(_f_w * (int)(m_dtNext / 0.1f) % 1f, 0f, _f_w, 1f);
            }
        }
        // Image-load callbacks set this flag, and the table is laid out again at most once per
        // frame.
        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }
    }
    private IEnumerator Check_List()
    {
        bool _is_new = false;

        // When offline, the list already cached in storage is used.
        if (!Net_ST.I.IsConnect())
        {
            if (Debug.isDebugBuild) STM.I.ShowToast("[오프라인] 기존의 리스트 불러오기", string.Empty);
        }
        else
        {
            //리스트 버전 비교후, 새로운 리스트 불러오기
            Net_ST.QueueObj _result = new Net_ST.QueueObj();
            ScriptNet _sender = new ScriptNet();
            Net_ST.I.OfferWall_ver(_sender);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));

            //버전 통신결과 비교해서 새로운리스트 불러와야 하는지 판단
            _result.m_msg_receive.NextToken();
            // The first token is skipped and the second is the server's list version. Any
            // difference from the stored value, including an empty stored value, triggers a
            // download.
            string _ver_new = _result.m_msg_receive.NextToken();
            string _ver_old = Net_ST.I.LOADTEXT("OFFERWALL_VER", string.Empty);
            _is_new = _ver_old != _ver_new;

            if (_is_new)
            {
                // 스토어값
                string _storeType = string.Empty;
                // The store type sent with the list request depends on the platform; other
                // platforms send an empty string.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        _storeType = "google"; break;
                    case RuntimePlatform.IPhonePlayer:
                        _storeType = "apple"; break;
                    default:
                        _storeType = string.Empty; break;
                }

                //리스트 받기
                Net_ST.I.OfferWall_list(_sender, _storeType);
                yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
                if (_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
                {
                    Debug.LogError("네트워크 에러 Check_List_0: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                    STM.I.Default_Event(this, this.transform, _result.m_netType, _result.m_msg_receive);
                    // On error the coroutine stops before the rows are rebuilt, so the current
                    // rows stay.
                    yield break;
                }

                //받은 텍스트 업데이트
                _result.m_msg_receive.NextToken();
                // The version is saved only after the list arrives, so a failed download is
                // retried next time.
                Net_ST.I.SAVETEXT("OFFERWALL_VER", _ver_new);
                Net_ST.I.SAVETEXT("OFFERWALL_LIST", _result.m_msg_receive.GetText());
            }
        }

        MSG_paser _msg = new MSG_paser(Net_ST.I.LOADTEXT("OFFERWALL_LIST", string.Empty));
        int _max = 0;
        try
        {
            // The first token is the entry count. A parse failure leaves 0, which hides the
            // template and creates no clones.
            _max = int.Parse(_msg.NextToken());
        }
        catch { }
        //전체 초기화
        m_dicProduct.Clear();
        // All earlier clones are destroyed; only the template survives the rebuild.
        foreach (var item in m_dicRow.Values)
        {
            if (item != m_item_rowObj) Destroy(item);
        }
        m_dicRow.Clear();
        m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);    //기본값
        m_item_rowObj.SetActive(_max > 0);

        // Each entry takes a random, not-yet-used index, so m_dicShuffle ends up holding a
        // permutation of 0 to _max-1. Each entry is five tokens: the second is the product id and
        // the fourth is the icon path.
        List<int> m_shuffleIndex = new List<int>(_max);
        Dictionary<int, string> m_dicShuffle = new Dictionary<int, string>();
        for (int i = 0; i < _max; i++) { m_shuffleIndex.Add(i); }
        for (int i = 0; i < _max; i++)
        {
            _msg.NextToken();
            string _id = _msg.NextToken();
            _msg.NextToken();
            string _icon = _msg.NextToken();
            _msg.NextToken();
            int _r = m_shuffleIndex[Random.Range(0, m_shuffleIndex.Count)];
            m_shuffleIndex.Remove(_r);
            m_dicShuffle.Add(_r, _id + "`" + _icon);
        }

        for (int i = 0; i < _max; i++)
        {
            string _id = m_dicShuffle[i].Split('`')[0];
            string _icon = m_dicShuffle[i].Split('`')[1];

            string _key = "Item_" + i;
            if (!m_dicRow.ContainsKey(_key))
            {
                GameObject item = Instantiate(m_item_rowObj) as GameObject;
                item.name = _key;
                item.transform.parent = m_item_table.transform;
                item.transform.localScale = m_item_table.transform.localScale;
                m_dicRow.Add(_key, item);
            }
            if (!m_dicProduct.ContainsKey(_key)) m_dicProduct.Add(_key, _id);

            // The row stays hidden until an image loader turns it on. Rows load one after another
            // because each load is awaited.
            m_dicRow[_key].SetActive(false);
            switch (m_AD_TYPE)
            {
                // The suffix goes in before the last '.', so "x/ad.png" becomes "x/ad_l.png". ICON
                // and ICON_ANI both use the animated-icon loader, with "_i" and "_a".
                case AD_TYPE.LONG: yield return StartCoroutine(ImageLoad(m_dicRow[_key], _icon.Insert(_icon.LastIndexOf('.'), "_l"))); break;
                case AD_TYPE.ICON: yield return StartCoroutine(ImageLoad_ani_icon(m_dicRow[_key], _icon.Insert(_icon.LastIndexOf('.'), "_i"))); break;
                case AD_TYPE.ICON_ANI: yield return StartCoroutine(ImageLoad_ani_icon(m_dicRow[_key], _icon.Insert(_icon.LastIndexOf('.'), "_a"))); break;
            }
        }
        // Setting m_dtNext to exactly m_stopTime makes Update add one frame's time first, so the
        // first scroll starts on the frame after that.
        m_dtNext = m_stopTime;
        // Moves the panel's offset into the table and zeroes the panel, so the visible layout
        // stays where it was.
        m_item_table.transform.localPosition += m_item_panel.transform.localPosition;
        m_item_panel.transform.localPosition = Vector3.zero;
    }
    private IEnumerator ImageLoad(GameObject target, string url)
    {
        if (url != null)
        {
            target.SetActive(true);
            // The width is set before loading; Update reads the template's width to size each
            // scroll step.
            target.GetComponent<UISprite>().width = 716;

            yield return STM.I.Load_Texture(url, delegate (STM.Texture2DResult result) {
                if(result.m_texture != null)
                {
                    UITexture _texture = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
                    _texture.mainTexture = result.m_texture;
                }else target.SetActive(false);

                // A failed load hides the row, and either way the table is flagged for a new
                // layout.
                m_tableRepaint = true;
            });
            yield return new WaitForEndOfFrame();
        }
    }
    private IEnumerator ImageLoad_ani_icon(GameObject target, string url)
    {
        if (url != null)
        {
            target.SetActive(true);
            target.GetComponent<UISprite>().width = 116;

            yield return STM.I.Load_Texture(url, delegate (STM.Texture2DResult result) {
                if(result.m_texture != null)
                {
                    UITexture _texture = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
                    _texture.mainTexture = result.m_texture;
                    // Shows only the first square frame of the strip.
                    _texture.uvRect = new Rect(0f, 0f, (float)_texture.mainTexture.height / (float)_texture.mainTexture.width, 1f);
                }else target.SetActive(false);

                m_tableRepaint = true;
            });
            yield return new WaitForEndOfFrame();
        }
    }
	public enum POPUP_TYPE { EXIT, OTHERS }
    public void Click_URL(UnityEngine.GameObject _val_1)
    {
        string _productID = m_dicProduct[_val_1.name];
        // An empty id, or one containing "comingsoon" in any letter case, does nothing.
        if (string.IsNullOrEmpty(_productID) || _productID.ToLower().Contains("comingsoon")) return;

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer: _productID = "https://itunes.apple.com/app/id" + _productID; break;
            case RuntimePlatform.Android:
            // Every platform other than iPhone gets the market URL, with the product name as the
            // referrer.
            default: _productID = "market://details?id=" + _productID + "&referrer=ow_" + G.BuildSettings.UrlEncodedProductName; break;
        }

        if(string.IsNullOrEmpty(_productID)) return;

        Net_ST.I.Call_LogAdd(this, "크로스마케팅-배너(" + m_AD_TYPE.ToString() + ")", 1);
        Application.OpenURL(_productID);
        if (Debug.isDebugBuild) Debug.Log("클릭 URL : " + _productID);
    }
    public void Press_URL()
    {
        // Pauses auto-scroll for 4 seconds and lets UICenterOnChild snap to a row while the user
        // presses.
        m_isScrollStop = 4f;
        m_item_table.GetComponent<UICenterOnChild>().enabled = true;
    }
}
