/*
 * Compass pickup. While the player is inside its trigger, pressing E calls
 * TransformToPencilLegs(3). That adds one charge to form 3, the shooting form, and switches the
 * player into it. The pickup then plays a sound and removes itself.
 */
using UnityEngine;

public class Compasses : MonoBehaviour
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
        // Player.instance is captured only while in range. Leaving clears it, so Update ignores E
        // elsewhere.
        if (other.tag == "Player")
        {
            canInteract = true;
            playerRef = Player.instance;
            Debug.Log("可以与圆规互动！按E键获取圆规腿！");
        }
        if (other.tag == "Ground")
        {
            // This assignment replaces all other constraint flags. It stops vertical motion once
            // the pickup lands.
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
            // Form 3 gets one charge per pickup, so one pickup gives one shot.
            playerRef.TransformToPencilLegs(3);
            VoiceManager.instance.PlaySfx(VoiceManager.instance.pickup);
            // Destroy is deferred until the frame ends, but canInteract prevents no repeat this
            // frame since key-down fires only once.
            Destroy(gameObject);
        }
    }
}
