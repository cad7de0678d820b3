/*
 * Fades an instruction sign by its distance to the player. Alpha is fromColor minus a tenth of the
 * distance, so at 0.9 the sign is invisible beyond 9 units. When the player dies, hide lowers
 * fromColor by 0.65 per second until it reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Instructions : MonoBehaviour {
    private Renderer r;
    private Color c;
    private Transform player;
    public float fromColor = .9f;
    void OnEnable()
    {
        Player.died+=stop;
    }
    void OnDisable()
    {
        Player.died-=stop;
    }
    IEnumerator hide(){
        while(fromColor > 0 ){
            fromColor-=Time.deltaTime*.65f;
            yield return null;
        }
        yield break;
    }
    void stop(){
        if(player.tag=="Player")StartCoroutine(hide());
    }
    void Start(){
        r = GetComponent<Renderer>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        c = new Color(Color.white.r, Color.white.g, Color.white.b, .75f);
    }

    void Update () {
      c.a = fromColor-Vector3.Distance(transform.position,player.position)*.1f;
      r.material.color = c;
    }
}
