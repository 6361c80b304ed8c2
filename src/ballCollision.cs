using UnityEngine;

/// <summary>
/// Each ball reports one outcome to the catcher: a collision counts as a catch, and leaving the
/// screen without one ends its round.
/// </summary>
public class ballCollision : MonoBehaviour
{
    public ct_movement Script;
    private bool catched;
    int round;

    public SpriteRenderer SpriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        Script = GameObject.Find("catching_thing").GetComponent<ct_movement>();
        round = Script.round;
        SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();

        SpriteRenderer.color = Random.ColorHSV();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Script.BallHit();
        // Set before Destroy so the OnBecameInvisible that destruction can trigger does not report
        // a miss.
        catched = true;
        Destroy(gameObject);
        
    }

    void OnBecameInvisible()
    {
        Debug.Log("Became invisible");
        if (!catched && round == Script.round)
        {
            Debug.Log("Not catched");
            Script.BallMissed();
        }

        Destroy(gameObject);
    }
}
