/*
 * Keeps the singleton across scene loads, reports a game-open event in Awake, then loads
 * build-index scene 1 in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameCtrl : MonoSingleton<GameCtrl>
{
  protected override void Awake()
  {
    base.Awake();

    DontDestroyOnLoad(gameObject);

    AppsFlyerTool.Instance.TrackRichEvent("Open_Game", new Dictionary<string, string>());
  }

  void OnApplicationPause(bool pause)
  {
  }

  private void Start()
  {
    SceneManager.LoadScene(1);
  }

}
