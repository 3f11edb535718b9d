/*
 * Photo-taking viewfinder. Once Player.haveCamera is set, the toggle key shows a UI rectangle.
 * While it is shown, the player is frozen through CGing, the CinemachineBrain is disabled so the
 * view holds still, and the axes move the rectangle within screen-based bounds. Pressing the
 * detect key projects every active BonusItem to screen space and tests it against the rectangle's
 * corners. Each item inside is scored through TriggerScore, which calls back into AddScore.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreDetector : MonoBehaviour
{
    /// <summary>
    /// BonusItem.TriggerScore reaches the detector through this field and awards nothing while it
    /// is null.
    /// </summary>
    public static ScoreDetector instance;
    
    public Text Score;
    [Header("检测区域设置")]
    public RectTransform detectionArea;       // 检测区域的RectTransform
    public KeyCode toggleAreaKey = KeyCode.F; // 切换检测区域显示的按键
    public KeyCode detectKey = KeyCode.Space; // 执行检测的按键
    [Header("相机设置")]
    [SerializeField] private UnityEngine.Camera mainCamera; // 主相机引用
    
    [Header("检测区域移动设置")]
    public float moveSpeed = 500f;              // 检测区域移动速度
    public int totalScore = 0;                  // 累计总分
    public float scorePerBonusItem = 10f;
    
    private Image detectionAreaImage;
    private bool isAreaVisible = false;
    private Cinemachine.CinemachineBrain cinemachineBrain;
    private Player player;

    /// <summary>
    /// Camera lookup: an inspector-assigned camera is used with its brain. Otherwise the first
    /// CinemachineBrain in the scene supplies the camera.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // This check only logs. Execution continues either way.
        if (transform.parent == null || transform.parent.GetComponent<Canvas>() == null)
        {
            Debug.LogError("ScoreDetector必须放在Canvas下的UI元素上！");
        }

        // 如果没有指定相机，自动获取Cinemachine相机
        if (mainCamera == null)
        {
            // 尝试从Cinemachine获取相机
            Cinemachine.CinemachineBrain cinemachineBrain = FindObjectOfType<Cinemachine.CinemachineBrain>();
            if (cinemachineBrain != null)
            {
                mainCamera = cinemachineBrain.GetComponent<UnityEngine.Camera>();
                this.cinemachineBrain = cinemachineBrain;
                Debug.Log("已找到Cinemachine Brain相机");
            }
            else
            {
                Debug.LogError("未找到Cinemachine Brain相机，请手动指定主相机！");
            }
        }
        else
        {
            cinemachineBrain = mainCamera.GetComponent<Cinemachine.CinemachineBrain>();
        }

        player = FindObjectOfType<Player>();
        if (player == null)
        {
            Debug.LogError("场景中没有找到Player！");
        }

        // 调试输出相机信息
        if (mainCamera != null)
        {
            Debug.Log($"相机信息：位置={mainCamera.transform.position}, " +
                      $"旋转={mainCamera.transform.rotation}, " +
                      $"正交={mainCamera.orthographic}");
        }
        
        // Show and hide work only through this Image's alpha, so one is added if missing.
        // detectionArea itself must be assigned.
        detectionAreaImage = detectionArea.GetComponent<Image>();
        if (detectionAreaImage == null)
        {
            detectionAreaImage = detectionArea.gameObject.AddComponent<Image>();
        }
        
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            Debug.Log($"Canvas渲染模式: {canvas.renderMode}");
            // IsWorldObjectInDetectionArea converts corners with a null camera, which gives
            // correct pixels only for Screen Space - Overlay.
            if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                Debug.LogWarning("建议将Canvas的Render Mode设置为Screen Space - Overlay");
            }
        }
        // Starts hidden with alpha 0, so the viewfinder cannot be used before a camera is picked
        // up.
        HideDetectionArea();
    }
    
    void Update()
    {
        // 检查是否按下切换键
        if (Input.GetKeyDown(toggleAreaKey) && player != null && player.haveCamera)
        {
            ToggleDetectionArea();
        }
        
        // 如果检测区域可见，处理其移动
        if (isAreaVisible)
        {
            if (player != null)
            {
                // Applied every frame while the rectangle is visible, not only when it is toggled.
                player.CGing = true;
            }
            // With the brain off, the main camera stops following the virtual camera, so the frame
            // the player aims at stays fixed.
            if (cinemachineBrain != null) cinemachineBrain.enabled = false;
            HandleDetectionAreaMovement();
            
            
            // 检查是否按下检测键
            if (Input.GetKeyDown(detectKey))
            {
                DetectBonusItems();
            }
        }
        else
        {
            if (player != null)
            {
                player.CGing = false;
            }
            if (cinemachineBrain != null) cinemachineBrain.enabled = true;
        }
    }

    void HandleDetectionAreaMovement()
    {
        // 获取输入方向（WASD/方向键）
        Vector2 moveDirection = new Vector2(
            Input.GetAxis("Horizontal"),    // X轴输入（A/D或左/右箭头）
            Input.GetAxis("Vertical")       // Y轴输入（W/S或上/下箭头）
        );
        
        // 屏幕尺寸
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        // 检测区域尺寸（Width/Height）
        Vector2 areaSize = detectionArea.sizeDelta;
        // 检测区域当前位置（UI坐标）
        Vector2 currentPos = detectionArea.anchoredPosition;

        // 1. 计算移动后的目标位置
        Vector2 newPos = currentPos + moveDirection * moveSpeed * Time.deltaTime;

        // 2. 计算移动边界（屏幕宽度/高度的比例）
        float xLimit = screenSize.x * 0.27f;    // 横向：0.27 × 宽度
        float yLimit = screenSize.y * 0.25f;    // 纵向：0.25 × 高度
        
        // 检测区域的半尺寸
        Vector2 areaHalfSize = areaSize * 0.5f;
        
        // 3. 计算UI元素能移动的边界
        // 能移动的范围是 ±边界 - 区域半尺寸
        float uiMoveLimitX = xLimit - areaHalfSize.x;
        float uiMoveLimitY = yLimit - areaHalfSize.y;

        // 添加20px边距
        float margin = 20f;
        uiMoveLimitX -= margin;
        uiMoveLimitY -= margin;

        // 4. 限制目标位置在边界内
        newPos.x = Mathf.Clamp(newPos.x, -uiMoveLimitX, uiMoveLimitX);
        // The clamp is on anchoredPosition, so the allowed range is symmetric about the
        // rectangle's anchor.
        newPos.y = Mathf.Clamp(newPos.y, -uiMoveLimitY, uiMoveLimitY);

        // 5. 应用移动
        detectionArea.anchoredPosition = newPos;
    }

    // 显示检测区域
    public void ShowDetectionArea()
    {
        // The object stays active. Only the alpha and isAreaVisible change between shown and
        // hidden.
        Color color = detectionAreaImage.color;
        color.a = 0.75f;
        detectionAreaImage.color = color;
        isAreaVisible = true;
        Debug.Log("检测区域已显示");
    }

    // 隐藏检测区域
    public void HideDetectionArea()
    {
        Color color = detectionAreaImage.color;
        color.a = 0f;
        detectionAreaImage.color = color;
        isAreaVisible = false;
    }

    // 切换检测区域显示状态
    public void ToggleDetectionArea()
    {
        if (isAreaVisible)
            HideDetectionArea();
        else
            ShowDetectionArea();
    }
    

    public void DetectBonusItems()
    {
        // The shutter sound plays even when the camera check below fails.
        VoiceManager.instance.PlaySfx(VoiceManager.instance.cameraPlay);
        if (mainCamera == null)
        {
            Debug.LogError("未设置主相机，无法进行检测！");
            return;
        }

        // FindObjectsOfType returns only active objects, so disabled BonusItems are never scored.
        BonusItem[] bonusItems = FindObjectsOfType<BonusItem>();
        Debug.Log($"找到 {bonusItems.Length} 个检测物体");

        foreach (BonusItem item in bonusItems)
        {
            // Items already scored, or flagged off, are skipped without a projection test.
            if (item.isBonusItem && !item.HasScored)
            {
                if (IsWorldObjectInDetectionArea(item.gameObject))
                {
                    Debug.Log($"物体 {item.name} 在检测区域内");
                    item.TriggerScore();
                }
                else
                {
                    Debug.Log($"物体 {item.name} 不在检测区域内");
                }
            }
        }
    }

    public bool IsWorldObjectInDetectionArea(GameObject worldObject)
    {
        if (mainCamera == null)
        {
            return false;
        }
        
        // 获取世界物体在屏幕上的位置
        Vector3 worldPosition = worldObject.transform.position;
        // Gives pixel coordinates, with z as depth in front of the camera.
        Vector3 screenPoint = mainCamera.WorldToScreenPoint(worldPosition);
        // A point behind the camera is not seen.
        if (screenPoint.z < 0) return false;
        
        Vector2 screenPosition = new Vector2(screenPoint.x, screenPoint.y);
        
        Vector3[] corners = new Vector3[4];
        // Corners come back in order around the rectangle (bottom-left, top-left, top-right,
        // bottom-right), which the polygon test relies on.
        detectionArea.GetWorldCorners(corners);
    
        Vector2[] screenCorners = new Vector2[4];
        for (int i = 0; i < 4; i++)
        {
            // 使用null相机参数，让Unity使用正确的坐标转换
            screenCorners[i] = RectTransformUtility.WorldToScreenPoint(null, corners[i]);
        }
        
        return IsPointInPolygon(screenPosition, screenCorners);
    }

    /// <summary>
    /// Even-odd ray test. Each edge whose ends straddle the point's y, with the crossing to the
    /// right of the point, flips the result. For example, square (0,0),(0,10),(10,10),(10,0) with
    /// point (5,5) crosses at x=0 (no flip) and x=10 (flip), so the point is inside. The straddle
    /// check guarantees the divisor's y values differ.
    /// </summary>
    bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        bool isInside = false;
        int j = polygon.Length - 1;

        for (int i = 0; i < polygon.Length; j = i++)
        {
            if (((polygon[i].y > point.y) != (polygon[j].y > point.y)) &&
                (point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x))
            {
                isInside = !isInside;
            }
        }

        return isInside;
    }
    
    
    /// <summary>
    /// Score must be assigned, since the label is rewritten on every award.
    /// </summary>
    public void AddScore(int score)
    {
        totalScore += score;
        Debug.Log($"当前总分: {totalScore}");
        Score.text = "Now Score:" + totalScore.ToString();
    }
    
    public float GetTotalScore()
    {
        // The int total is returned widened to float.
        return totalScore;
    }
}
