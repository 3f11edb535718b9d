/*
 * Player controller with four body forms: normal (0), pencil legs (1), true pencil (2) and compass
 * (3). Each form is a separate child object with its own Rigidbody2D, Animator and Sensor_Player.
 * SetState activates one form, moves it to the previous form's position and scale, and repoints
 * rb, currentAnimator and currentGroundSensor at it. HaveStates holds skill charges per form.
 * Pickups add charges through TransformToPencilLegs, and the X key spends one on the active form's
 * skill, dropping back to form 0 when none remain. While CGing is true, input is ignored and the
 * body is held still.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player instance;
    
    [Header("移动参数")]
    public float SuperJump = 2f;
    public float normalMoveSpeed = 5f;
    public float normalJumpForce = 20f;   
    public float pencilMoveSpeed = 7f;
    public float pencilJumpForce = 22f;
    /// <summary>
    /// Indexed by form number. SetState refuses forms 1 to 3 while their count is zero. Form 0
    /// needs no charge.
    /// </summary>
    public int[] HaveStates = new int[4];
    /// <summary>
    /// Carries the old form's position across a form switch in SetState.
    /// </summary>
    public Vector3 localPosition;
    public Vector3 localScale;

    [Header("状态与模型")]
    public GameObject normalStateObject;      
    public GameObject pencilLegsStateObject;
    public GameObject TruepencilStateObject;
    public GameObject CompassStateObject;
    public GameObject pencilProjectilePrefab;
    public GameObject SkillGround;
    public Animator currentAnimator;         
    
    public int hp;
    private int maxHp;
    
    /// <summary>
    /// Set every frame by ScoreDetector while its viewfinder is shown.
    /// </summary>
    public bool CGing = false;
    public int playerState;
    private float currentMoveSpeed;
    private float currentJumpForce;

    private Rigidbody2D rb;
    private Sensor_Player currentGroundSensor;
    private CreateGround createGround;          
    public bool isGrounded;            
    public bool haveCamera;             
    private float moveInput;
    public GameObject currentStateObject;

    private void Awake()
    {
        maxHp = 3;
        instance = this;
        hp = maxHp;
        // The true pencil form may start inactive, so the search includes inactive children.
        createGround = TruepencilStateObject.GetComponentInChildren<CreateGround>(true);
        playerState = 0; 
        currentMoveSpeed = normalMoveSpeed;
        currentJumpForce = normalJumpForce;
        normalStateObject.SetActive(true);
        pencilLegsStateObject.SetActive(false);
        currentStateObject = normalStateObject;
        currentAnimator = normalStateObject.GetComponent<Animator>();
        currentGroundSensor = normalStateObject.GetComponentInChildren<Sensor_Player>();
        // All movement acts on whichever body rb points to, starting with the normal form's.
        rb = normalStateObject.GetComponent<Rigidbody2D>();
        
        if (currentAnimator != null)
        {
            currentAnimator.SetInteger("State", playerState);  
        }       
    }

    private void Update()
    {
        if (CGing == true) return;
        // Raw axis gives -1, 0 or 1 without smoothing, so facing and speed change at once.
        moveInput = Input.GetAxisRaw("Horizontal"); 
        if (currentGroundSensor != null)
        {
            // Ground state is copied from the active form's sensor once per frame and feeds both
            // the jump check and the animator.
            isGrounded = currentGroundSensor.isGrounded;
        }
        if (currentAnimator != null)
        {
            currentAnimator.SetBool("IsGround", isGrounded);
        }
        if (Input.GetKeyDown(KeyCode.Z) && isGrounded)
        {
            Debug.Log("跳跃");
            Jump();
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            // X uses the active form's skill. Form 0 has none.
            switch (playerState)
            {
                case 1: PenJump(); break;
                case 2: WritePlatform(); break;
                case 3: ShootPencilLegs(); break;
                default: break;
            }
        }
        // Facing is stored only as the form's localScale.x (±1). CameraController and
        // ShootPencilLegs read it. With no input, the last facing is kept.
        if (moveInput > 0)  // 向右
        {
            if (currentStateObject != null)
            {
                currentStateObject.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else if (moveInput < 0)  // 向左
        {
            if (currentStateObject != null)
            {
                currentStateObject.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
        // Form switching runs after skills, so a skill that ended its form this frame can be
        // followed by a manual switch.
        changeState();
    }

    private void FixedUpdate()
    {
        if (CGing == true)
        {
            // Zeroing velocity keeps the body from drifting while the viewfinder is open.
            if (rb != null) rb.velocity = Vector2.zero;
            return;
        }
        if (rb != null)
        {
            // Horizontal speed is replaced every physics step. Vertical speed is kept, so jumps
            // and gravity are unaffected.
            rb.velocity = new Vector2(moveInput * currentMoveSpeed, rb.velocity.y);
        }
    }

    private void Jump()
    {
        if (rb != null)
        {
            VoiceManager.instance.PlaySfx(VoiceManager.instance.jump);
            // Sets vertical speed directly instead of adding force, so jump height does not depend
            // on how fast the player was falling.
            rb.velocity = new Vector2(rb.velocity.x, currentJumpForce);
        }
    }

    /// <summary>
    /// newState must be 0 to 3, matching HaveStates' four entries. Only position and scale move to
    /// the new form. Each body keeps its own Rigidbody2D velocity.
    /// </summary>
    private void SetState(int newState)
    {

        // For example, with HaveStates[2] == 0, SetState(2) returns and nothing changes.
        if (HaveStates[newState] <= 0 && newState != 0) return;
        if (currentStateObject != null)
        {
            // Saved before the old form is deactivated. For example, legs at (4, 1) facing left
            // make the compass appear at (4, 1) with scale (-1, 1, 1).
            localPosition = currentStateObject.transform.position;
            localScale = currentStateObject.transform.localScale;
        }
        playerState = newState;
        switch (playerState)
        {
            case 0: 
                currentMoveSpeed = normalMoveSpeed;
                currentJumpForce = normalJumpForce;
                normalStateObject.SetActive(true);
                pencilLegsStateObject.SetActive(false);
                TruepencilStateObject.SetActive(false);
                CompassStateObject.SetActive(false);
                currentStateObject = normalStateObject;
                currentAnimator = normalStateObject.GetComponent<Animator>();
                currentGroundSensor = normalStateObject.GetComponentInChildren<Sensor_Player>();
                rb = normalStateObject.GetComponent<Rigidbody2D>();
                break;

            case 1:
                currentMoveSpeed = pencilMoveSpeed;
                currentJumpForce = pencilJumpForce;
                normalStateObject.SetActive(false);
                pencilLegsStateObject.SetActive(true);
                TruepencilStateObject.SetActive(false);
                CompassStateObject.SetActive(false);
                currentStateObject = pencilLegsStateObject;
                currentAnimator = pencilLegsStateObject.GetComponent<Animator>();
                currentGroundSensor = pencilLegsStateObject.GetComponentInChildren<Sensor_Player>();
                rb = pencilLegsStateObject.GetComponent<Rigidbody2D>();
                break;
            case 2:
                currentMoveSpeed = normalMoveSpeed;
                currentJumpForce = normalJumpForce;
                normalStateObject.SetActive(false);
                pencilLegsStateObject.SetActive(false);
                TruepencilStateObject.SetActive(true);
                CompassStateObject.SetActive(false);
                currentStateObject = TruepencilStateObject;
                currentAnimator = TruepencilStateObject.GetComponent<Animator>();
                currentGroundSensor = TruepencilStateObject.GetComponentInChildren<Sensor_Player>();
                rb = TruepencilStateObject.GetComponent<Rigidbody2D>();
                break;
            case 3:
                currentMoveSpeed = normalMoveSpeed;
                currentJumpForce = normalJumpForce;
                normalStateObject.SetActive(false);
                pencilLegsStateObject.SetActive(false);
                TruepencilStateObject.SetActive(false);
                CompassStateObject.SetActive(true);
                currentStateObject = CompassStateObject;
                currentAnimator = CompassStateObject.GetComponent<Animator>();
                currentGroundSensor = CompassStateObject.GetComponentInChildren<Sensor_Player>();
                rb = CompassStateObject.GetComponent<Rigidbody2D>();
                break;
        }
        // Applied after activation so the newly active object takes the saved position and scale.
        if (currentStateObject != null)
        {
            currentStateObject.transform.position = localPosition;
            currentStateObject.transform.localScale = localScale;
        }
        if (currentAnimator != null)
        {
            currentAnimator.SetInteger("State", playerState);
        }
        // The camera must follow the new object because the old one is now inactive.
        CameraController.instance.SetCameraFollow();
    }
    
    /// <summary>
    /// Forms 1 and 2 get three charges per pickup, and form 3 gets one. The UI slot is x - 1, so
    /// forms 1 to 3 map to slots 0 to 2.
    /// </summary>
    public void TransformToPencilLegs(int x)
    {
        Debug.Log("变身成功！！");
        if (x < 3)
        {
            HaveStates[x] += 3;
            UIManager.instance.Get_Skill_Sum(x - 1);
        }
        else
        {
            HaveStates[x] += 1;
            UIManager.instance.Get_Skill_Sum(x - 1);
        }
        localPosition = transform.position;
        // Switches immediately, since the new form now has at least one charge.
        SetState(x);
    }
    
    public void GetCamera()
    {
        Debug.Log("捡到摄像头，按F进行拍摄！");
        haveCamera = true;
    }
    
    public void Hurt()
    {
        hp--;
    }
    /// <summary>
    /// One shot per compass charge. The projectile spawns one unit ahead in the facing direction,
    /// and its scale carries that facing.
    /// </summary>
    private void ShootPencilLegs()
    {
        if (pencilProjectilePrefab != null && currentStateObject != null)
        {
            float facing = currentStateObject.transform.localScale.x;
            Vector3 spawnPos = currentStateObject.transform.position;
            // Instantiate runs the projectile's Awake, which reads currentStateObject's facing, so
            // this must come before SetState(0).
            var projectile = Instantiate(pencilProjectilePrefab, spawnPos + new Vector3(facing * 1f, 0, 0), Quaternion.identity);
            projectile.transform.localScale = new Vector3(facing, 1, 1);
        }
        // The charge is spent and the form returns to 0 after every shot, even with charges left.
        // Pressing E switches back.
        HaveStates[3]--;
        SetState(0);
        UIManager.instance.Get_Skill_Sum(2);
    }
    
    public GameObject GetNowStateGameObject()
    {
        return currentStateObject;
    }

    private void WritePlatform()
    {
        // CreateGround decides whether a platform may be placed here.
        if (createGround.canCreate == true)
        {
            GameObject groundGenerated = GameObject.Instantiate(SkillGround);
            Vector3 playerPos = currentStateObject.transform.position;
            // The platform appears two units below the form's position. For example, three charges
            // give three platforms, and the third switches back to form 0.
            playerPos.y -= 2;
            groundGenerated.transform.position = playerPos;
            groundGenerated.name = $"{SkillGround}_Clone";
            HaveStates[2]--;
            VoiceManager.instance.PlaySfx(VoiceManager.instance.pencilSkill);
            if (HaveStates[2] <= 0)
            {
                SetState(0);
            }
            UIManager.instance.Get_Skill_Sum(1);
        }
    }

    private void PenJump()
    {
        if (isGrounded == true)
        {
            HaveStates[1]--;
            // The charge is spent before the jump, so the form may switch to normal first. The
            // last jump then uses the normal form's body and jump force, doubled by SuperJump:
            // 20 × 2 = 40 instead of 22 × 2 = 44.
            if (HaveStates[1] <= 0) SetState(0);
            VoiceManager.instance.PlaySfx(VoiceManager.instance.penSkill);
            rb.velocity =  new Vector2(rb.velocity.x, currentJumpForce * SuperJump);
            // UI slot 0 is the pen-jump counter, updated after each jump.
            UIManager.instance.Get_Skill_Sum(0);
        }
    }

    void changeState()
    {
        // Several keys can fire in one frame. The later check wins, so Q and E together end in
        // form 3.
        if (Input.GetKeyDown(KeyCode.Q) && HaveStates[1] > 0)
        {
            SetState(1);
        }
        if (Input.GetKeyDown(KeyCode.W) && HaveStates[2] > 0)
        {
            SetState(2);
        }
        if (Input.GetKeyDown(KeyCode.E) && HaveStates[3] > 0)
        {
            SetState(3);
        }
    }
}
