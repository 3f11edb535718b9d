/*
 * Camera pickup. While the player is inside its trigger, pressing E calls Player.GetCamera, which
 * sets haveCamera so ScoreDetector lets the viewfinder open. The pickup then destroys itself.
 */
using UnityEngine;

public class Camera : MonoBehaviour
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
        // The player reference is held only while inside the trigger, so Update can react only
        // within range.
        if (other.tag == "Player")
        {
            canInteract = true;
            playerRef = Player.instance;
            Debug.Log("可以与摄像机互动！按E键获取铅笔腿！");
        }
        if (other.tag == "Ground")
        {
            // Assigning replaces every other constraint flag, so the pickup stops falling when it
            // lands, and any rotation lock is cleared.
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
        // Destroy is deferred to the end of the frame, so a single key press grants the camera
        // only once.
        if (canInteract && Input.GetKeyDown(interactKey) && playerRef != null)
        {
            playerRef.GetCamera();
            Destroy(gameObject);
        }
    }
}
