using UnityEngine;


class EpisodeBuy : MonoBehaviour_Event
{
	int episode;

	public EpisodeBuy(int ep)
	{
		episode = ep;
	}


	#region MonoBehaviour_Event members

	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		if (_msg_type == MSG_TYPE.INVEN_ADD)
		{
			DataManager.Instance.episodeData.data[episode].opened = true;
			DataManager.Instance.episodeData.data[episode].star[0] = 0;			// 에피소드 풀리면 해당 에피소드의 스테이지 1은 오픈될 수 있도록 설정.
			DataManager.Instance.SaveAllData();
			GameManager.Instance.episodeUI.init();
		}
	}
	#endregion
}
