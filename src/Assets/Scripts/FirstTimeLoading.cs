using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FirstTimeLoading : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		Singleton<DataManager>.Instance.ReadStageData();
		Singleton<DataManager>.Instance.ReadAllData();
	}

	// Update is called once per frame
	void Update()
	{
		if (Singleton<DataManager>.Instance.isEpisodeDataLoaded)
		{
			SceneManager.LoadScene("game_scene");
		}
	}
}
