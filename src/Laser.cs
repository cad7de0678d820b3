/*
 * Draws a reflecting laser with a LineRenderer in each LateUpdate while active. ChangeState queues
 * a toggle. Changing waits until no width animation is running, then Dis narrows the beam from 0.1
 * to 0, or En widens it from 0 to 0.1, over about a tenth of a second. The active flag flips only
 * when that animation finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Laser : MonoBehaviour {

	LineRenderer laserRenderer;
	Vector3 Direction;
	Vector3 Point;
	public int laserDistance = 100;
	public int laserLimit = 10;
	public bool active = true;

	bool disabling;
    bool enabling;

    IEnumerator Dis()
    {
		disabling = true;
		float sw = .1f;
        while (sw > 0 && !enabling)
        {
            laserRenderer.SetWidth(sw, sw);
			sw-= Time.deltaTime;
			yield return null;
		}
		laserRenderer.SetWidth(0, 0);
		active = false;
		disabling = false;
	}
    IEnumerator En()
    {
		enabling = true;
		float sw = .0f;
        while (sw<.1f && !disabling)
        {
			laserRenderer.SetWidth(sw, sw);
			sw += Time.deltaTime;
			yield return null;
		}
		laserRenderer.SetWidth(.1f, .1f);
		active = true;
		enabling = false;
	}

	IEnumerator Changing()
	{
		while(enabling||disabling){
			yield return null;
		}
            if (active)
            {
                StartCoroutine(Dis());
            }
            else
            {
                StartCoroutine(En());
            }
	}
	public void ChangeState()
	{
		StartCoroutine(Changing());
	}

	void DrawLaser(){
		// r counts beam segments against laserLimit, and vc is the line's vertex count.
		int r = 1;int vc = 1;
		bool f = true;
		Vector3 _Direction = transform.forward;
		Vector3 _Point = transform.position;
		laserRenderer.SetVertexCount(1);
		laserRenderer.SetPosition(0, transform.position);
		while(f){
		RaycastHit hit;
			if( Physics.Raycast(_Point, _Direction, out hit, laserDistance)){
			    // A hit on the player or an enemy kills it and ends the beam at that point.
			    if(hit.collider.tag =="Player"){hit.collider.gameObject.GetComponent<Player>().KillByLaser();f=false;}
				if(hit.collider.tag =="Enemy"){hit.collider.gameObject.GetComponent<Enemy>().die();f=false;}
				// Each hit adds three vertices: a point 0.01 short of the hit on the incoming
				// segment, then the hit point twice.
				r+=1;vc+=3;
				laserRenderer.SetVertexCount(vc);
				laserRenderer.SetPosition(vc-3,Vector3.MoveTowards(hit.point,_Point,.01f));laserRenderer.SetPosition(vc-2, hit.point );laserRenderer.SetPosition(vc-1, hit.point);
	 
				_Point = hit.point;
				var inDirecton = _Direction;
				_Direction = Vector3.Reflect(_Direction, hit.normal);
					// The beam also stops when it reflects straight back or hits a surface tagged
					// Level or Spike.
					if(_Direction == -inDirecton || hit.collider.tag =="Level" || hit.collider.tag =="Spike")f=false;
			}
			else
			{
			// A miss ends the beam with one vertex laserDistance along the current direction.
			r+=1;
			vc+=1;
			laserRenderer.SetVertexCount(vc);
			laserRenderer.SetPosition(vc-1, _Point + _Direction.normalized*laserDistance);
			f=false;
			}
			// r starts at 1 and grows once per segment, so the default laserLimit of 10 allows ten
			// segments.
			if(r>laserLimit)f=false;
		}
	}

	void Start () {
		laserRenderer = GetComponent<LineRenderer> ();
	}

	void LateUpdate () {
		if(active)
		DrawLaser ();
	}

}
