/*
 * Component whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
