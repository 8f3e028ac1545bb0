/*
 * Shows a random tip on a loading screen, then loads the scene named by GlobalData.LoadNextScene
 * asynchronously: Start launches the StartLoad coroutine by name, which yields each frame until
 * loading is done.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LoadingScene : MonoBehaviour
{
    public TextMesh TipText;
    private AsyncOperation async;
    private bool IsLoadGame = false;
    public IEnumerator StartLoad(string strSceneName)
    {
        // The flag keeps a second call from starting another load.
        if (!IsLoadGame)
        {
            IsLoadGame = true;
            AsyncOperation async = Application.LoadLevelAsync(strSceneName);
            while (!async.isDone)
            {
                float progress = async.progress * 100;
                int pRounded = Mathf.RoundToInt(progress);
                yield return true;
            }
        }
    }
    void Awake()
    {
        float width = Camera.main.orthographicSize / (Screen.height / 2);
        // Integer Random.Range excludes its upper bound, so the tip index is 0, 1 or 2.
        TipText.text = GlobalData.GetString("GameTip", UnityEngine.Random.Range(0, 3));
    }
    // Use this for initialization
    void Start()
    {
        StartCoroutine("StartLoad", GlobalData.LoadNextScene);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
