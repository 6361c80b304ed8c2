/*
 * Drives the catcher and the game loop: arrow keys or the UI coroutine methods move it sideways
 * with wrap-around, and a spawner coroutine drops a ball every 1.5 seconds. Balls report back
 * through BallHit and BallMissed, which raise the score and fall speed or flag the game as over.
 * Each start bumps round, so balls left from an earlier game cannot end the new one. On game over
 * the score is checked against the highscore saved in PlayerPrefs and then reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-over handling runs once while GameOn is false and gameOverPending is true; BallMissed
/// re-arms it.
/// </summary>
public class ct_movement : MonoBehaviour
{
    public GameObject BallPrefab;

    bool GameOn;

    float spawnPoint;

    public Text ScoreDisplay;
    public Text HighscoreDisplay;

    public int score;
    public int round;

    /// <summary>
    /// Starts true, so the first frame runs the game-over block once and shows a score of 0 before
    /// any game begins.
    /// </summary>
    bool gameOverPending = true;

    bool KeepGoingLeft = true;
    bool KeepGoingRight = true;

    // Start is called before the first frame update
    void Start()
    {
        HighscoreDisplay.text="Highscore: "+PlayerPrefs.GetInt("highscore").ToString();
        // Gravity is set on the prefab asset, not on spawned balls, so each change only affects
        // balls created afterwards.
        BallPrefab.GetComponent<Rigidbody2D>().gravityScale = 1.25f;
    }

    // Update is called once per frame
    void Update()
    {  
        if(Input.GetKey(KeyCode.LeftArrow))
        {
            GoLeft();
        }
        if(Input.GetKey(KeyCode.RightArrow))
        {
            GoRight();
        }
        // Runs only on the first frame after a miss; clearing gameOverPending stops the highscore
        // check repeating every frame.
        if(!GameOn && gameOverPending)
        {
            StopCoroutine("BallSpawner");
            Debug.Log("Game over");

            if(score > PlayerPrefs.GetInt("highscore"))
            {
                PlayerPrefs.SetInt("highscore", score);
                PlayerPrefs.Save();
                HighscoreDisplay.text="Highscore: "+PlayerPrefs.GetInt("highscore").ToString();
            }

            score=0;
            ScoreDisplay.text = score.ToString();

            gameOverPending = false;
        }
        // The GameOn check stops a second spawner from starting while one is running;
        // StartGameButtonClick does the same from the UI.
        if(!GameOn && Input.GetKeyDown(KeyCode.Space))
        {
            GameOn=true;
            BallPrefab.GetComponent<Rigidbody2D>().gravityScale = 1.25f;
            StartCoroutine("BallSpawner");
            Debug.Log("Game on");
            
        }
    }

    IEnumerator BallSpawner()
    {
        // Balls copy round when they start and ignore misses whose round no longer matches.
        round++;
        while(true)
        {
            // Integer arguments make the maximum exclusive, so x is a whole number from -8 to 7.
            spawnPoint = Random.Range(-8, 8);
            Instantiate(BallPrefab, new Vector2(spawnPoint, 5), Quaternion.identity);
            Debug.Log("Ball spawned");
            yield return new WaitForSeconds(1.5f);
            Debug.Log("Wait is over");
        }
    }


    public void BallHit()
    {
        Debug.Log("BallHit");
        score++;
        ScoreDisplay.text = score.ToString();
        // Each catch speeds up later balls: five catches take gravity from 1.25 to 1.5.
        BallPrefab.GetComponent<Rigidbody2D>().gravityScale += 0.05f;
    }

    public void BallMissed()
    {
        Debug.Log("BallMissed");
        GameOn=false;
        gameOverPending=true;
    }

    public void StartGameButtonClick()
    {
        if(!GameOn)
        {
            GameOn=true;
            BallPrefab.GetComponent<Rigidbody2D>().gravityScale = 1.25f;
            StartCoroutine("BallSpawner");

        }
    }

    void GoLeft()
    {
        transform.Translate(Vector2.left*Time.deltaTime*25);
        // Passing x = -11 wraps the catcher to the right edge; y is also forced back to -3.3.
        if(transform.position.x < -11)
        {
            transform.position = new Vector3(11, -3.3f, 0);
        }
    }
    
    void GoRight()
    {

        transform.Translate(Vector2.right*Time.deltaTime*25);
        if(transform.position.x > 11)
        {
            transform.position = new Vector3(-11, -3.3f, 0);
        }
    }

    public void StartGoingLeft()
    {
        StartCoroutine("GoingLeft");
    }

    public void StartGoingRight()
    {
        StartCoroutine("GoingRight");
    }

    public void Stop()
    {
        StopCoroutine("GoingRight");
        StopCoroutine("GoingLeft");
    }

    IEnumerator GoingRight()
    {
        while (true)
        {
            GoRight();
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator GoingLeft()
    {
        while (true)
        {
            GoLeft();
            yield return new WaitForEndOfFrame();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
