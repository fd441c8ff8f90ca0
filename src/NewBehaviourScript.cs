using UnityEngine;

/// <summary>
/// Holds no fields, and its Start and Update bodies are empty.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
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
