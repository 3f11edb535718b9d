/*
 * Projectile fired by the compass form's skill. Player instantiates it, which runs Awake
 * immediately, and then sets its localScale.x to the facing. Start, which runs later, uses that
 * scale to launch it along an arc. Each physics step turns the sprite along its velocity. On
 * touching Ground, or destroying a CanDestroy object, it spawns a pickup prefab and removes
 * itself.
 */
using UnityEngine;

public class PencilProjectile : MonoBehaviour
{
    [Header("投射设置")]
    public float speed = 10f;           // 移动速度
    public float maxDistance = 1e+10f;       // 最大移动距离
    public float YSpeed = 10f;
    public GameObject pencilPickupPrefab;  // 掉落后的铅笔拾取物预制体
    
    private float faceTo;
    
    private Vector2 startPosition;         // 起始位置
    private bool isMoving = true;          // 是否正在移动
    private Rigidbody2D rb;
    
    private void Awake()
    {
        // Reads facing during Instantiate, before Player changes form, so this is still the
        // compass form's scale.
        faceTo = Player.instance.currentStateObject.transform.localScale.x;
        rb = GetComponent<Rigidbody2D>();
    }
    
    void Start()
    {
        startPosition = transform.position;  // 记录初始位置
        // localScale.x is ±1 by now, so the horizontal speed is ±speed, plus an upward YSpeed
        // launch that gravity bends.
        GetComponent<Rigidbody2D>().velocity = new Vector2(speed * transform.localScale.x, YSpeed);
    }

    void FixedUpdate()
    {
        // Runs in the physics step so the angle follows the velocity gravity has just changed.
        rotationChange();
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Ground")
        {
            StopAndSpawnPickup();
        }
        else if (collision.tag == "CanDestroy")
        {
            // The obstacle is removed and the pickup is spawned in the same contact.
            Destroy(collision.gameObject);
            StopAndSpawnPickup();
            // Destroy(gameObject) in StopAndSpawnPickup is deferred, so the sound still plays.
            VoiceManager.instance.PlaySfx(VoiceManager.instance.destroyObs);
        }
    }
    
    /// <summary>
    /// 停止移动并生成拾取物
    /// </summary>
    private void StopAndSpawnPickup()
    {
        isMoving = false;

        // 在碰撞位置生成掉落后的铅笔拾取物
        if (pencilPickupPrefab != null)
        {
            Instantiate(pencilPickupPrefab, transform.position, Quaternion.identity);
        }

        Destroy(gameObject);
    }
    
    /// <summary>
    /// The sprite is mirrored when facing left, so 180° is added to point its tip forward. For
    /// example, velocity (-10, 10) gives 135° + 180° = 315°.
    /// </summary>
    void rotationChange()
    {
        float angle;

        if (faceTo >= 1f) // 向右飞行
        {
            angle = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        else // 向左飞行 → 镜像翻转
        {
            angle = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg;
            angle += 180f;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }
}
