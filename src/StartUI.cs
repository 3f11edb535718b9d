using UnityEngine;
using UnityEngine.SceneManagement;

public class StartUI : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GameStart()
    {
        SceneManager.LoadScene(1);
        // The end screen pauses with timeScale 0, so it is reset here. Scene index 1 must be the
        // game scene.
        Time.timeScale = 1;
    }

    public void GameEnd()
    {
        Application.Quit();
    }
}
