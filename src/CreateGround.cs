/*
 * Tracks whether this trigger overlaps a Ground-tagged collider, clearing canCreate on entry and
 * setting it on exit.
 */
using UnityEngine;

public class CreateGround : MonoBehaviour
{
    /// <summary>
    /// Starts false until the first Ground exit.
    /// </summary>
    public bool canCreate;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Ground")
        {
            canCreate = false;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Ground")
        {
            canCreate = true;
        }
    }
}
