/*
 * Moves this object along a waypoint path once the player enters its trigger. It ramps up two
 * particle emitters on start. When the first leg ends, it waits until the door collider is
 * enabled. It then follows the exit waypoints while the floor text fades out, changes to "EXIT"
 * and fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPath : MonoBehaviour
{
    public Transform[] toKey = new Transform[5];
    public Transform[] toExit = new Transform[10];
    public float speed = 3f;
    public TextMesh FloorInstruction;
    Instructions inst;

    ParticleSystem.EmissionModule e;
    ParticleSystem.EmissionModule e1;
    public ParticleSystem p;
    public ParticleSystem p1;

    /// <summary>
    /// SmoothDamp velocity, shared by both path coroutines.
    /// </summary>
    Vector3 v = Vector3.zero;
    Transform t;
    public Collider c;
    /// <summary>
    /// Stops a second trigger entry from restarting the key path.
    /// </summary>
    bool active;
    float dist;
    // Start is called before the first frame update
    void Start()
    {
        t = transform;
        StartCoroutine(StartEmit());
    }

    /// <summary>
    /// Fades the Instructions fromColor down to 0 and then up to 0.8 at 2 per second, swapping the
    /// text at the low point.
    /// </summary>
    IEnumerator ChangeText()
    {
        inst = FloorInstruction.GetComponent<Instructions>();
        while(inst.fromColor > 0f)
        {
            inst.fromColor -= Time.deltaTime * 2f;
            yield return null;
        }
        FloorInstruction.text = "EXIT";
        while (inst.fromColor < 0.8f)
        {
            inst.fromColor += Time.deltaTime * 2f;
            yield return null;
        }
    }

    IEnumerator StartEmit()
    {
        e = p.emission;
        e1 = p1.emission;
        yield return new WaitForSeconds(0.5f);
        // Only the first emitter's rate is checked. With speed 3 it climbs 3 per second, so it
        // takes about 11.7 seconds to go from 0 to 35.
        while (e.rate.constantMax < 35f)
        {
            e1.rate = new ParticleSystem.MinMaxCurve(e1.rate.constantMax + Time.deltaTime * speed);
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * speed);
            yield return null;
        }
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Player" && !active)
        {
            StartCoroutine(goToKey());
        }
    }

    IEnumerator WaitForOpenDoor()
    {
        // Disables this object's own trigger so the player can't start the path again.
        GetComponent<Collider>().enabled = false;
        // Polls each frame until the assigned collider is enabled.
        while (!c.enabled)
        {
            yield return null;
        }
        StartCoroutine(goToExit());
        StartCoroutine(ChangeText());
    }

    IEnumerator goToKey()
    {
        active = true;
        int i = 0;
        dist = Vector3.Distance(t.position, toKey[toKey.Length - 1].position);
        // Each waypoint is approached in turn to within 0.05, until the last one is within 0.1.
        while(dist > 0.1f)
        {
            while (Vector3.Distance(t.position, toKey[i].position) > 0.05f)
            {
                // The smooth time shrinks with distance to the end, so far points move faster. For
                // example, with speed 3, dist 4 and a 0.016 s frame, it gives 0.012.
                t.position = Vector3.SmoothDamp(t.position, toKey[i].position, ref v, Time.deltaTime * speed / (dist > 1f ? dist : 1f));
                yield return null;
            }
            i++;
            dist = Vector3.Distance(t.position, toKey[toKey.Length - 1].position);
        }
        StartCoroutine(WaitForOpenDoor());
    }

    IEnumerator goToExit()
    {
        int i = 0;
        dist = Vector3.Distance(t.position, toExit[toExit.Length - 1].position);
        // Same waypoint walk as goToKey, over the exit points.
        while (dist > 0.1f)
        {
            while (Vector3.Distance(t.position, toExit[i].position) > 0.05f)
            {
                t.position = Vector3.SmoothDamp(t.position, toExit[i].position, ref v, Time.deltaTime * speed / (dist > 1f ? dist : 1f));
                yield return null;
            }
            i++;
            dist = Vector3.Distance(t.position, toExit[toExit.Length - 1].position);
        }
    }
}
