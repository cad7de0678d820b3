/*
 * Handles a light shield pickup. On enable, its particle emission ramps up to 150 at 75 per
 * second. When the player touches it, it attaches to the player, enables its nav mesh obstacle,
 * makes the player's collider a trigger, disables its own collider, adds itself to activeFields
 * and grows its shape radius to 1. After 5.5 to 7 seconds the radius shrinks to 0.1, the count
 * drops, and the shield is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LightShield : MonoBehaviour {

    NavMeshObstacle o;
    ParticleSystem p;
    ParticleSystem.ShapeModule s;
    ParticleSystem.EmissionModule e;
    public static int activeFields = 0;

    void OnEnable()
    {
        p = GetComponent<ParticleSystem>();
        o = GetComponent<NavMeshObstacle>();
        s = p.shape;
        e = p.emission;StartCoroutine(Enable());
    }

    /// <summary>
    /// Emission is set through the module struct, which writes the new rate back to the particle
    /// system.
    /// </summary>
    IEnumerator Enable(){while(e.rate.constant<150){e.rate = new ParticleSystem.MinMaxCurve(e.rate.constant+Time.deltaTime*75);yield return null;}}

    IEnumerator Activate(){
    o.enabled = true;
    transform.parent.GetComponent<Collider>().isTrigger = true;
    GetComponent<Collider>().enabled = false;
    activeFields++;
    while(s.radius<1){s.radius+=Time.deltaTime;yield return null;}
    StartCoroutine(Diactivate());
    }
    IEnumerator Diactivate(){
    yield return new WaitForSeconds(Random.Range(5.5f, 7));
    while(s.radius>0.1f){s.radius-=Time.deltaTime;yield return null;}
    activeFields--;
    // Shields can overlap, so only the last one out turns the player's collider back from a
    // trigger.
    if (activeFields==0)transform.parent.GetComponent<Collider>().isTrigger = false;
    Destroy(gameObject);}
    /// <summary>
    /// Parenting to the player and zeroing localPosition keep the shield centred on the player as
    /// it moves.
    /// </summary>
    void OnTriggerEnter(Collider c){ if(c.tag=="Player") {transform.parent = c.transform;transform.localPosition=Vector3.zero;StartCoroutine(Activate());} }

    void Start () {}

}
