using UnityEngine;

/// <summary>
/// Has no behaviour of its own; any effect comes from code that looks for this component.
/// </summary>
public class dontsave : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
