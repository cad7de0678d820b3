/*
 * Opens an exit door by widening its projector, and ends the level when the player touches its
 * trigger once OpenDoor has run.
 */
using UnityEngine;
using System.Collections;
public class ExitDoor : MonoBehaviour
{
    // см переменные
    Projector p;
    Collider c;

    // Анимация нижней кромки
    IEnumerator Open()
    {
        // Lerp only approaches 30, so the loop stops at 28 instead of waiting for an exact match.
        while(p.fieldOfView < 28)
        {
            p.fieldOfView = Mathf.Lerp(p.fieldOfView, 30, Time.deltaTime * 6);
            yield return null;
        }
    }

    public void OpenDoor()
    {
        StartCoroutine(Open());
        c.enabled = true;
    }

    // Обнаружение столкновения с игроком
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            other.GetComponent<Player>().success();
            GetComponent<Collider>().isTrigger = false;
        }
    }

    // Дефолтные переменные
    void Start()
    {
        p = GetComponentInChildren<Projector>();
        c = GetComponent<Collider>();      
    }
}
