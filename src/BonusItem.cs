/*
 * Marks an object the player can photograph for points. ScoreDetector calls TriggerScore when the
 * object is inside its frame. The hasScored flag limits each object to one award, and the sprite
 * changes to show the award was given.
 */
using UnityEngine;

public class BonusItem : MonoBehaviour
{
    [Header("加分项设置")]
    public bool isBonusItem = true;    // 是否为加分项
    public int bonusScore = 10;        // 加分数值
    public SpriteRenderer sr;
    public Sprite newSprite;
    
    private bool hasScored = false;    // 是否已加分
    public bool HasScored => hasScored; // 只读属性
    
    private void Awake()
    {
        // Replaces any SpriteRenderer assigned in the inspector with the one on this object.
        sr = GetComponent<SpriteRenderer>();
    }

    // 加分触发方法（由检测系统调用）
    public void TriggerScore()
    {
        // No points are given while no ScoreDetector exists. Once scored, later calls do nothing
        // until ResetScore.
        if (!hasScored && ScoreDetector.instance != null)
        {
            VoiceManager.instance.PlaySfx(VoiceManager.instance.addScore);
            ScoreDetector.instance.AddScore(bonusScore);
            hasScored = true;
            
            ChangeImage();
        }
    }
    
    public void ChangeImage()
    {
        sr.sprite = newSprite;
    }
    
    // 可选：重置加分状态（用于可重复触发的物体）
    public void ResetScore()
    {
        // Clears only the flag. The sprite stays newSprite.
        hasScored = false;
    }
}
