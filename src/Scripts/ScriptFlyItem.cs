using UnityEngine;

// "Prefabs/Ui_Popup/FlyItem": an item icon flying from one point to another.
// Members only for now: no flight yet; it ends at once (runs the end delegate) and goes away.
public class ScriptFlyItem : MonoBehaviour
{
    public void init_fly(MonoBehaviour _sender, Vector3 _pos_start, Vector3 _pos_end, string _item_id, EventDelegate _end_ED)
    {
        if (_end_ED != null)
        {
            _end_ED.Execute();
        }
        Destroy(gameObject);
    }
}
