/*
 * A collider tagged Player entering this trigger opens the Exit-tagged object's ExitDoor, then
 * destroys this key.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            ExitDoor door = GameObject.FindGameObjectWithTag("Exit").GetComponent<ExitDoor>();
            door.OpenDoor();
            Destroy(gameObject);
        }
    }

}
