/*
 * Acts as a pressure plate. Each Player, Enemy or Box entering the trigger starts a there-and-back
 * move for every MovebleObject and a one-way turn for every RotatableObkects entry. Lasers toggle
 * only when the count of objects inside goes from 0 to 1 and from 1 to 0. An IsMoving flag on each
 * entry makes repeat presses during a move or turn do nothing.
 */
using System.Collections;
using UnityEngine;

public class FloorButton : MonoBehaviour {

    //Все перемещаемые обьекты
    public MovebleObject[] objects = new MovebleObject[1];

    [System.Serializable]
    public class MovebleObject
    {
        //Обьект и ось перемещения
        public Transform obj;
        /// <summary>
        /// True moves along world X, false along world Z; distantion may be negative to go the
        /// other way.
        /// </summary>
        public bool axisX;
        //Растояние и скорость
        public float distantion;
        //Плавность перемещения (Lerp / MoveToWards)
        public bool smooth;
        public float speed;
        /// <summary>
        /// Seconds the object stays at the far point before returning.
        /// </summary>
        public float waiting;

        [HideInInspector]
        public bool IsMoving;
    }

    [System.Serializable]
    //Все вращающиеся обьекты
    public class RotatableObkects
    {
        //Обьект и сторона поворота
        public Transform obj;
        /// <summary>
        /// True subtracts angle from the Y rotation, false adds it.
        /// </summary>
        public bool left;
        //Угол
        public float angle;
        //Плавность перемещения (Lerp / MoveToWards)
        public bool smooth;
        public float speed;

        [HideInInspector]
        public bool IsMoving;
    }
    //Все вращающиеся обьекты
    public RotatableObkects[] rot = new RotatableObkects[0];
    public Laser[] lasers = new Laser[0];

    // Колличество обьектов в триггере
    private int GameobjectsInTrigger;


    //Метод перемещения обьектов
    IEnumerator Move(MovebleObject o)
    {
        if(o.IsMoving)
        {
            yield break;
        }

        o.IsMoving = true;

        bool pileActive = false;
        // An enabled PileMove is switched off for the trip and re-enabled at the end; one that was
        // already off stays off.
        PileMove pm = o.obj.GetComponent<PileMove>();

        if(pm != null && pm.enabled)
        {
            pm.enabled = false;
            pileActive = true;
        }

        Vector3 start = o.obj.position;
        Vector3 to;

        if (o.axisX) to = new Vector3(o.obj.position.x + o.distantion, o.obj.position.y, o.obj.position.z);
        else to = new Vector3(o.obj.position.x, o.obj.position.y, o.obj.position.z + o.distantion);

        // Lerp with a factor only approaches the target, so the loop ends within 0.01 and the
        // position is then snapped to it.
        while (Vector3.Distance(o.obj.position, to) > 0.01f)
        {
            if (o.smooth) o.obj.position = Vector3.Lerp(o.obj.position, to, Time.deltaTime * o.speed);
            else o.obj.position = Vector3.MoveTowards(o.obj.position, to, Time.deltaTime * o.speed);
            yield return null;
        }

        o.obj.position = to;

        yield return new WaitForSeconds(o.waiting);

        // The return leg targets the recorded start, so each trip ends exactly where it began.
        to = start;

        while (Vector3.Distance(o.obj.position, to) > 0.01f)
        {
            if (o.smooth) o.obj.position = Vector3.Lerp(o.obj.position, to, Time.deltaTime * o.speed);
            else o.obj.position = Vector3.MoveTowards(o.obj.position, to, Time.deltaTime * o.speed);
            yield return null;
        }

        o.obj.position = to;

        if(pileActive)
        {
            pm.enabled = true;
        }

        o.IsMoving = false;
    }

    //Метод вращения обьекта
    IEnumerator Rotate(RotatableObkects o)
    {
        if (o.IsMoving)
        {
            yield break;
        }

        o.IsMoving = true;

        Vector3 r = o.obj.eulerAngles;
        Quaternion to;

        if (o.left) to = Quaternion.Euler(new Vector3(r.x, r.y - o.angle, r.z));
        else to = Quaternion.Euler(new Vector3(r.x, r.y + o.angle, r.z));
        // Rotation is not undone: each press turns the object a further angle, so two presses with
        // angle 90 turn it 180 degrees. In the non-smooth branch, speed is in degrees per second.
        while (Quaternion.Angle(o.obj.rotation, to) > 0.1f)
        {
            if (o.smooth) o.obj.rotation = Quaternion.Lerp(o.obj.rotation, to, Time.deltaTime * o.speed);
            else o.obj.rotation = Quaternion.RotateTowards(o.obj.rotation, to, Time.deltaTime * o.speed);
            yield return null;
        }

        o.obj.rotation = to;

        o.IsMoving = false;
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Player" || c.tag == "Enemy" || c.tag == "Box")
        {
            GameobjectsInTrigger++;
            // Only the first object in toggles the lasers, but every qualifying entry tries to
            // start the moves and turns.
            if (GameobjectsInTrigger == 1)
            {
                for (int i = 0; i < lasers.Length; i++)
                {
                    lasers[i].ChangeState();
                }
            }
            for (int i = 0; i < objects.Length; i++)
            {
                StartCoroutine(Move(objects[i]));
            }
            for (int i = 0; i < rot.Length; i++)
            {
                StartCoroutine(Rotate(rot[i]));
            }

        }
    }

    private void OnTriggerExit(Collider c)
    {
        if (c.tag == "Player" || c.tag == "Enemy" || c.tag == "Box")
        {
            // Lasers flip back when the last tracked object leaves; exits start no movement.
            GameobjectsInTrigger--;
            if (GameobjectsInTrigger == 0)
            {
                for (int i = 0; i < lasers.Length; i++)
                {
                    lasers[i].ChangeState();
                }
            }
        }
    }
}
