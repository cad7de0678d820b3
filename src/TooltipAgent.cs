/*
 * Detaches this object, then runs one scripted walk that ramps up two particle emitters, navigates
 * to the key and then to the exit, fades the particles and deactivates itself. Enabling it again
 * restarts the walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TooltipAgent : MonoBehaviour
{
    public NavMeshAgent a;
    public ParticleSystem p1,p2;
    Vector3 key,exit;
    ParticleSystem.EmissionModule e;
    void OnEnable()
    {
        transform.parent = null;
        // Target is the key object's first child; both targets are raised one unit before
        // distances are measured.
        key = GameObject.FindGameObjectWithTag("Key").transform.GetChild(0).position;
        exit = GameObject.FindGameObjectWithTag("Exit").transform.position;
        key.y++; exit.y++;
        StartCoroutine(Walk());
    }
    IEnumerator Walk()
    {
        var t = 0f;
        // t grows by 30 per second, so the ramp lasts about 50/30 ≈ 1.7 s and raises each emission
        // rate by about 50.
        while(t < 50)
        {
            e = p1.emission;
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * 30);
            e = p2.emission;
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * 30);
            t += Time.deltaTime * 30;
            yield return null;
        }
        a.SetDestination(key);
        // Uses full 3D distance, so the agent's height also counts toward the 0.5 threshold.
        while(Vector3.Distance(transform.position,key) > 0.5)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        a.SetDestination(exit);
        while (Vector3.Distance(transform.position, exit) > 0.5)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        e = p1.emission;
        e.enabled = false;
        e = p2.emission;
        e.enabled = false;
        yield return new WaitForSeconds(2);
        gameObject.SetActive(false);
    }
    void Update()
    {
        // Pins the height to 1 every frame, whatever the agent does.
        transform.position = new Vector3(transform.position.x,1,transform.position.z);
    }
}
