/*
 * Moves the object back and forth in local space between its start position and ToPosition,
 * reversing once within 0.1 units of the current target. The smooth flag chooses Lerp easing over
 * MoveTowards at constant speed.
 */
using UnityEngine;

public class LocalMovement : MonoBehaviour
{

    public float speed = 3;
    public Vector3 ToPosition;
    public bool smooth;
    bool negativemovement = false;
    Vector3 StartPosition;


    // Start is called before the first frame update
    void Start()
    {
        StartPosition = transform.localPosition;
        // The target keeps the start's local height, so only x and z move: ToPosition (5,9,2) with
        // start y 1 becomes (5,1,2).
        ToPosition = new Vector3(ToPosition.x, transform.localPosition.y, ToPosition.z);
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(ToPosition, .5f);
    }

    // Update is called once per frame
    void Update()
    {

        if (negativemovement == false)
        {
            if (Vector3.Distance(transform.localPosition, ToPosition) > .1f)
            {
                if (smooth)
                {
                    // Lerp moves deltaTime*speed of the remaining gap, 0.05 at speed 3 and 60 fps,
                    // so it never arrives exactly and relies on the 0.1 threshold.
                    transform.localPosition = Vector3.Lerp(transform.localPosition, ToPosition, Time.deltaTime * speed);
                }
                else
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, ToPosition, Time.deltaTime * speed);
                }
            }
            else
            {
                negativemovement = true;
            }
        }
        else
        {
            if (Vector3.Distance(transform.localPosition, StartPosition) > .1f)
            {
                if (smooth)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, StartPosition, Time.deltaTime * speed);
                }
                else
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, StartPosition, Time.deltaTime * speed);
                }
            }
            else
            {
                negativemovement = false;
            }
        }

    }
}
