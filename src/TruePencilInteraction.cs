/*
 * True-pencil pickup. While the player is inside its trigger, pressing E calls
 * TransformToPencilLegs(2). That adds three platform-drawing charges to form 2 and switches into
 * it. The pickup then plays a sound and destroys itself.
 */
using UnityEngine;

public class TruePencilInteraction : MonoBehaviour
{
    public KeyCode interactKey = KeyCode.E;

    private bool canInteract;
    private Player playerRef;
    private Rigidbody2D rb;
    
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>(); 
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            // Player.instance is held only between enter and exit. OnTriggerExit2D nulls it so
            // Update stops reacting.
            canInteract = true;
            playerRef = Player.instance;
            Debug.Log("可以与铅笔互动！按E键获取铅笔腿！");
        }
        if (other.tag == "Ground")
        {
            // Assignment clears every other constraint flag and leaves only vertical position
            // frozen once the pickup reaches Ground.
            rb.constraints = RigidbodyConstraints2D.FreezePositionY;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            canInteract = false;
            playerRef = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (canInteract && Input.GetKeyDown(interactKey) && playerRef != null)
        {
            // Three charges per pickup, each spent by WritePlatform. When they reach zero, the
            // form returns to normal.
            playerRef.TransformToPencilLegs(2);
            VoiceManager.instance.PlaySfx(VoiceManager.instance.pickup);
            // The destroy takes effect at the end of the frame, after the sound call has been
            // made.
            Destroy(gameObject);
        }
    }
}
