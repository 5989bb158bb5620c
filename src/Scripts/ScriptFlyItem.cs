using UnityEngine;

// "Prefabs/Ui_Popup/FlyItem": the bought item's icon flies from the button to the target (the gem label),
// then the end delegate runs and the icon goes away.
public class ScriptFlyItem : MonoBehaviour
{
    public UISprite m_sprite_icon;
    public float m_fly_time = 1f;

    private Vector3 m_pos_start;
    private Vector3 m_pos_end;
    private EventDelegate m_end_ED;
    private float m_time;
    private bool m_isFly;

    public void init_fly(MonoBehaviour _sender, Vector3 _pos_start, Vector3 _pos_end, string _item_id, EventDelegate _end_ED)
    {
        int row_id = STM.I.Table_FindRow("item", 0, _item_id);
        if (row_id != -1)
        {
            m_sprite_icon.atlas = Resources.Load("NguiAtlas/" + STM.I.Table_Text("item", 2, row_id), typeof(UIAtlas)) as UIAtlas;
            m_sprite_icon.spriteName = STM.I.Table_Text("item", 3, row_id);
        }
        m_pos_start = _pos_start;
        m_pos_end = _pos_end;
        m_end_ED = _end_ED;
        m_time = 0f;
        m_isFly = true;
        transform.position = _pos_start;
    }

    void Update()
    {
        if (!m_isFly)
        {
            return;
        }
        m_time += Time.deltaTime;
        transform.position = Vector3.Lerp(m_pos_start, m_pos_end, m_time / m_fly_time);
        if (m_time >= m_fly_time)
        {
            m_isFly = false;
            if (m_end_ED != null)
            {
                m_end_ED.Execute();
            }
            Destroy(gameObject);
        }
    }
}
