using UnityEngine;

public class FinishEvent : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			if (Singleton<GameManager>.Instance.gameStarted == false) return;
			
			Singleton<GameManager>.Instance.gameStarted = false;
			Debug.Log("Game Finished");

			if (Singleton<DailyQuestManager>.Instance.isDaily)
			{
				Invoke("GameClear", 0.5f);
				return;
			}

			TextAsset info = Singleton<GameManager>.Instance.GetContiguousStageData();
			if (info != null)
			{
				Singleton<GameManager>.Instance.GameStart(info, null);
			}
			else
			{
				Invoke("GameClear", 0.5f);
			}
		}
	}

	void GameClear()
	{
		Singleton<GameManager>.Instance.GameClear();
	}


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
