using UnityEngine;

/// <summary>
/// Spins around the world-up axis at speed degrees per second.
/// </summary>
public class Rotate : MonoBehaviour
{
    public float speed = 3f;
    private Transform t;
    private void OnEnable()
    {
        t = transform;   
    }

    // Update is called once per frame
    void Update()
    {
        // Negative speed spins the other way.
        t.Rotate(0, speed * Time.deltaTime, 0f);
    }
}
