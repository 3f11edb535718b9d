using UnityEngine;

/// <summary>
/// Holds a score object reference but has no behaviour of its own.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    public GameObject score;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
