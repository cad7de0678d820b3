/*
 * Fades the tutorial text and border to transparent when the player dies, listening to the static
 * Player.died event only while enabled.
 */
using UnityEngine;
using System.Collections;

public class HideTutorial : MonoBehaviour
{
    public TextMesh text;
    public SpriteRenderer border;

    private void OnEnable()
    {
        Player.died += stop;
    }
    
    private void OnDisable()
    {
        Player.died -= stop;
    }

    IEnumerator hide()
    {
        // Lerp toward clear never quite reaches zero, so the loop stops once text alpha falls
        // below 0.05 and both colours are then set fully clear.
        while(text.color.a> 0.05f)
        {
            text.color = Color.Lerp(text.color, Color.clear, Time.deltaTime * 3);
            border.color = Color.Lerp(border.color, Color.clear, Time.deltaTime * 3);
            yield return null;
        }
        text.color = Color.clear;
        border.color = Color.clear;
    }
    void stop()
    {
        StartCoroutine(hide());
    }

}
