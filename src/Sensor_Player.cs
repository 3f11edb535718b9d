/*
 * Keeps isGrounded true while this trigger touches a Ground-tagged collider, and false after one
 * leaves.
 */
using UnityEngine;

public class Sensor_Player : MonoBehaviour
{
    public bool isGrounded;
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
            isGrounded = true;
        }
    }

    /// <summary>
    /// Sets the flag again on each physics step, so leaving one of two overlapping Ground colliders
    /// is corrected while the other still touches.
    /// </summary>
    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Ground")
        {
            isGrounded = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Ground")
        {
            isGrounded = false;
        }
    }
}
