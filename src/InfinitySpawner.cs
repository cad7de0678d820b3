/*
 * Runs an endless survival round. Start launches three coroutines: one spawns enemies at random
 * points, one spawns light shields at random points, and one deactivates spawned enemies more than
 * 7 units from tt each frame and reactivates nearer ones. Update adds elapsed time to t. When
 * Player.died fires, stop shows that time in LName and sets s, which ends every loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfinitySpawner : MonoBehaviour
{
    public Transform tt;
    public Transform[] LSPosition = new Transform[4];
    public Transform[] EPosition = new Transform[4];
    List<GameObject> Enemies = new List<GameObject>();
    public Text LName; public GameObject Enemy;public GameObject LightShieldP;
    float t;bool s;
    GameManager gm;
    void OnEnable(){
        Player.died+=stop;
    }
    void OnDisable(){
        Player.died-=stop;
    }
    void stop(){
        // Rounds to one decimal place: 12.347 seconds becomes 123.47, which rounds to 123 and is
        // shown as 12.3.
        LName.text = Mathf.Round(t*10)/10+string.Empty; 
        s = true;
    }
    IEnumerator FindEnemies(){
        while (!s)
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                if (Vector3.Distance(tt.position, Enemies[i].transform.position) > 7)
                {
                    Enemies[i].SetActive(false);
                }else if (!Enemies[i].activeInHierarchy){Enemies[i].SetActive(true);}
            }
            yield return null;
        }
    }
    int enemycount = 0;
    IEnumerator EnemySpawner()
    {
        yield return new WaitForSeconds(2);
        while (enemycount < 40 && !s)
        {
            // Once more than 10 enemies exist, a frame rate below 25 ends spawning for the rest of
            // the round. The count is capped at 40 in any case.
            if(gm.fps<25&&enemycount>10)
            {break;}
            GameObject e = Instantiate(Enemy, EPosition[Random.Range(0, EPosition.Length)].position, Enemy.transform.rotation);
            Enemies.Add(e);
            enemycount++;
            yield return new WaitForSeconds(Random.Range(2f,3f));
        }
    }
     IEnumerator LSSpawner()
    {
        yield return new WaitForSeconds(Random.Range(4f, 5f));
        while (!s)
        {
            Instantiate(LightShieldP, LSPosition[Random.Range(0, LSPosition.Length)].position, LightShieldP.transform.rotation);
            yield return new WaitForSeconds(Random.Range(3f, 4.5f));
        }
    }
    void Update()
    {
        t += Time.deltaTime;
    }
    void Start()
    {
        gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        StartCoroutine(LSSpawner());
        StartCoroutine(EnemySpawner());
        StartCoroutine(FindEnemies());
        // Static fields keep their value across scene loads, so the shield counter is reset for
        // each new round.
        LightShield.activeFields = 0;
    }
}
