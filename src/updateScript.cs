/*
 * Checks a remote version text file at start and, outside WebGL, shows an update prompt when it
 * differs from Application.version; accepting opens a platform-specific download link built from
 * that text. Escape or PauseGame toggles a pause that freezes Time.timeScale and shows the resume
 * and quit buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;


public class updateScript : MonoBehaviour
{
    public GameObject updater;
    public Button yes;
    public Button no;
    string download;
    WWW net;

    bool paused;
    public Button resume;
    public Button quit;

    // Start is called before the first frame update
    void Start()
    {
        // Panels and buttons are hidden by scaling them to zero rather than deactivating them.
        updater.transform.localScale = Vector2.zero;
        resume.transform.localScale = Vector2.zero;
        quit.transform.localScale = Vector2.zero;

        StartCoroutine("readLatestVersion");
    }

    public void noClick()
    {
        updater.transform.localScale = Vector2.zero;
    }

    IEnumerator readLatestVersion()
    {
        net = new WWW("https://ballcatch.example/versions/ballcatch.txt");

        // Waits until the request finishes; on error the prompt simply stays hidden.
        yield return net;

        if(net.error == null)
        {
            // An exact string comparison, so any difference in the fetched text, including extra
            // whitespace, shows the prompt.
            if (net.text != Application.version && Application.platform != RuntimePlatform.WebGLPlayer)
            {
                updater.transform.localScale = Vector2.one;
            }

            Debug.Log(net.text);
        }
    }

    public void yesClick()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            download = "https://ballcatch.example/games/download/BallCatch_" + net.text + ".apk";
        }
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // A data folder named BallCatch_Data selects the installer link; otherwise the zip
            // archive is offered.
            if (!Application.dataPath.Contains("BallCatch_Data"))
            {
                download = "https://ballcatch.example/games/download/BallCatch%20" + net.text + "%20Windows.zip";
            }
            else
            {
                download = "https://ballcatch.example/games/download/BallCatch_" + net.text + "_setup.exe";
            }
        }

        Application.OpenURL(download);
    }

    public void PauseGame()
    {
        if(paused)
        {
            Time.timeScale = 1;
            resume.transform.localScale = Vector2.zero;
            quit.transform.localScale = Vector2.zero;
            paused = false;
        }
        else
        {
            // A time scale of 0 stops Time.deltaTime-based movement and WaitForSeconds timers, but
            // Update still runs so Escape can resume.
            Time.timeScale = 0;
            resume.transform.localScale = Vector2.one;
            if(Application.platform != RuntimePlatform.WebGLPlayer)
            {
                quit.transform.localScale = Vector2.one;
            }
            paused = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            PauseGame();
        }
    }
}
