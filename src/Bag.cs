using UnityEngine;
using Cinemachine;

/// <summary>
/// Holds no behaviour; Start and Update are both empty.
/// </summary>
public class Bag : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
