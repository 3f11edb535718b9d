/*
 * Drives the in-game HUD. Awake registers the static instance, passes detectionArea to a
 * ScoreDetector found in the scene, and hides the three skill slots that Get_Skill_Sum later
 * reveals. Each frame it mirrors Player.instance.hp onto three heart images and shows
 * ScoreDetector's total. Escape opens the win panel with the final score and freezes time, which
 * Restart undoes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    public Image[] images;

    public Text[] texts;

    public Image[] items_images;

    public int hp;

    public Text text_score;

    public GameObject win;

    [Header("分数显示")]
    public TextMeshProUGUI scoreText;

    // 添加识别区域的引用
    public RectTransform detectionArea;

    void Awake()
    {
        instance = this;
        hp = 3;
        
        // 初始化时设置识别区域
        ScoreDetector detector = FindObjectOfType<ScoreDetector>();
        if (detector != null && detectionArea != null)
        {
            detector.detectionArea = detectionArea;
        }
        
        // 隐藏技能UI
        for (int i = 0; i < 3; i++)
        {
            items_images[i].gameObject.SetActive(false);
            texts[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        if(hp != Player.instance.hp)
        {
            hp = Player.instance.hp;

            for(int i = 0; i < 3; i++)
            {
                // Hearts at index hp and above turn white and lower ones red, so with hp 2 images
                // 0 and 1 are red.
                if(i >= hp)
                {
                    images[i].color = new Color(1, 1, 1, 1);
                }
                else
                {
                    images[i].color = new Color(1, 0, 0, 1);
                }
            }
        }
        
        // 更新分数显示
        if (scoreText != null && ScoreDetector.instance != null)
        {
            scoreText.text = string.Format("分数: {0}", ScoreDetector.instance.GetTotalScore());
        }
        
        // 调试功能：按Escape键显示结算界面
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            End();
            Time.timeScale = 0;
            Player.instance.CGing = true;
        }
    }

    public void Get_Skill_Sum(int x)
    {
        items_images[x].gameObject.SetActive(true);
        texts[x].gameObject.SetActive(true);
        // Reads HaveStates one index ahead, so slot 0 shows HaveStates[1].
        texts[x].text = Player.instance.HaveStates[x + 1].ToString();
    }

    public void Load_Score()
    {
        text_score.text = ScoreDetector.instance.totalScore.ToString();
        
    }

    public void End()
    {
        win.SetActive(true);
        Load_Score();
    }

    public void Restart()
    {
        SceneManager.LoadScene(0);
        // timeScale is global and survives the reload, so it must be reset here.
        Time.timeScale = 1;
    }
}
