/*
 * Builds a scrolling list of banner rows from a server reply. Start asks for the public value, and
 * Event receives the reply and starts Init. Init clears the old rows, clones the template row once
 * per entry and loads each row's image in turn. ImageLoad takes the texture from the shared
 * eventImage cache by URL or downloads it, sizes the row to it, shows the row and sets
 * m_tableRepaint. Update then repositions the table and resets the scroll view. Click_URL opens
 * the link stored under the clicked row's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetBanner : MonoBehaviour, MonoBehaviour_Event
{
    public GameObject m_item_panel;
    public GameObject m_item_table; //UITable
    public UnityEngine.GameObject m_item_rowObj;
    /// <summary>
    /// The template is stored here under its own name and is the one entry Init keeps instead of
    /// destroying.
    /// </summary>
    private Dictionary<string, GameObject> m_dicRow = new Dictionary<string, GameObject>(); //key,row컨테이너 오브젝트
    /// <summary>
    /// Read by Click_URL.
    /// </summary>
    private Dictionary<string, string> m_dicProduct = new Dictionary<string, string>();     //key,상품ID
    /// <summary>
    /// Several images finishing in one frame still cause one relayout, because Update clears the
    /// flag.
    /// </summary>
    private bool m_tableRepaint;

    private void Start()
    {
        m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);    //기본값
        m_item_rowObj.SetActive(false);

        // The reply comes back through Event as PUBLIC_VALUE.
        Net_ST.I.Call_PublicValue(this, "event_urls|small");

        Debug.Log("[스몰 배너 콜]");
    }

    void Update()
    {
        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }
    }
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PUBLIC_VALUE:
                Debug.Log("[URLs]:" + _msg.GetText());
                StartCoroutine(Init(_msg));
                break;
            default:
                STM.I.Default_Event(this, this.gameObject.transform, _msg_type, _msg);
                break;
        }
    }
    public void Click_URL(UnityEngine.GameObject _val_1)
    {
        // Clones are named Item_0, Item_1 and so on, and that name is the key for the link.
        Application.OpenURL(m_dicProduct[_val_1.name]);
    }
    IEnumerator Init(MSG_paser _msg)
    {
        if (!_msg.NextToken().Equals("event_urls"))
            Debug.LogError("네트워크 에러 event_urls: 원하지않는값 전달");
        // After the tag come a count and then three tokens per entry: id, image URL and link URL.
        // A count of 2 reads six more tokens.
        int _max = int.Parse(_msg.NextToken());
        //전체 초기화
        m_dicProduct.Clear();
        foreach (GameObject item in m_dicRow.Values)
        {
            if (item != m_item_rowObj) Destroy(item);
        }
        m_dicRow.Clear();
        m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);    //기본값
        m_item_rowObj.SetActive(_max > 0);

        for (int i = 0; i < _max; i++)
        {
            // The id is read only to keep the later tokens in step.
            _msg.NextToken();       //_id
            string _url_img = _msg.NextToken();
            string _url_link = _msg.NextToken();
            string _name = "Item_" + i;

            if (!m_dicRow.ContainsKey(_name))
            {
                GameObject item = Instantiate(m_item_rowObj) as GameObject;
                item.name = _name;
                item.transform.parent = m_item_table.transform;
                item.transform.localScale = m_item_table.transform.localScale;
                m_dicRow.Add(_name, item);
            }

            if (!m_dicProduct.ContainsKey(_name)) m_dicProduct.Add(_name, _url_link);
            // Each image finishes before the next entry is read, so rows load one after another.
            yield return StartCoroutine(TextureLoad(m_dicRow[_name], _url_img));
        }
    }
    public IEnumerator TextureLoad(GameObject target, string url)
    {
        // A row whose download fails stays hidden.
        target.SetActive(false);
        yield return StartCoroutine(ImageLoad(target, url));
    }
    private IEnumerator ImageLoad(GameObject target, string url)
    {
        if (url != null)
        {
            if (Net_ST.I.eventImage.ContainsKey(url))
            {
                UITexture ut = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
                ut.mainTexture = Net_ST.I.eventImage[url];
                // The row height and the collider height follow the texture's pixel height.
                target.GetComponent<UISprite>().height = ut.mainTexture.height;
                target.GetComponent<BoxCollider>().size = new Vector3(target.GetComponent<BoxCollider>().size.x, ut.mainTexture.height, 0);
                target.SetActive(true);
                m_tableRepaint = true;
                yield break;
            }
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                    yield return www;
                if (www.error != null)
                    yield break;
                else
                {
                    UITexture ut = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
                    Texture2D tex = www.texture;
                    ut.mainTexture = tex;
                    target.GetComponent<UISprite>().height = tex.height;
                    target.GetComponent<BoxCollider>().size = new Vector3(target.GetComponent<BoxCollider>().size.x, tex.height, 0);
                    target.SetActive(true);
                    m_tableRepaint = true;
                    // Later loads of the same URL use this cached texture and skip the download.
                    Net_ST.I.eventImage[url] = tex;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    public void Release()
    {
        m_item_panel = null;
        m_item_table = null;
        m_item_rowObj = null;

        m_dicRow.Clear();
        m_dicRow = null;
        m_dicProduct.Clear();
        m_dicProduct = null;

        Destroy(this);
    }
}
