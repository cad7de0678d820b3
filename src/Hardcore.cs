/*
 * Shrinks the player's sight on a timer. After one second, each frame takes the same step t from
 * the timer ring's fill, the view radius (×5.5), the light range (×27.5) and the shadow border's
 * scale (×2.25), until the fill is gone or the player dies. If the fill ended below 0.05, the
 * player is told time is out, and the ring then fades toward transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hardcore : MonoBehaviour
{
    public FieldOfView fov;
    public Image CircleTime;
    public Light l;
    public Player p;
    public float speed=1f;
    public SpriteRenderer ShadowBorder;
    void OnEnable()
    {
        // The inspector value acts as a duration: speed 2 becomes 0.5, so a full fill of 1 drains
        // in about two seconds.
        speed = 1f / speed;   
        StartCoroutine(StartTimer());
    }
    IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(1);
        float t = 0;
        float ui = 0;
        while (CircleTime.fillAmount>0 && p.alive)
        {
            t = Time.deltaTime * speed;
            CircleTime.fillAmount-=t;
            fov.viewRadius-=t* 5.5f;
            l.range-=t* 27.5f;
            ui+=Time.deltaTime;
            ShadowBorder.transform.localScale = new Vector3(ShadowBorder.transform.localScale.x-t*2.25f, ShadowBorder.transform.localScale.y-t*2.25f, 1);
            yield return null;
        }
        print(ui);
        if (CircleTime.fillAmount < 0.05f)
        {
            p.TimeIsOut();
        }
        t = 1;
        Color c = new Color(1, 1, 1, 0);
        while (t>0)
        {
            CircleTime.color = Color.Lerp(CircleTime.color, c, Time.deltaTime*5);
            yield return null;
        }
    }
    void Update(){
        
    }
}
