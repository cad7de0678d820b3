using UnityEngine;

/// <summary>
/// Slides between its start position and ToPosition forever, flipping direction once within 0.1
/// units of the current target.
/// </summary>
public class PileMove : MonoBehaviour
{
	public float speed = 3f;
	public Vector3 ToPosition;
	public bool smooth;
	private bool negativemovement;
	private Vector3 StartPosition;
	private Transform t;

	void Start()
	{
		t = transform;
		StartPosition = t.position;
		// ToPosition keeps the object's own height, so movement stays on the horizontal plane.
		ToPosition = new Vector3(ToPosition.x, t.position.y, ToPosition.z);
	}
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(ToPosition, 0.5f);
	}
	void Update()
	{
		//checks for negative movement bool
		if (!negativemovement)
		{
			//if distance between objet's tranform distance and destination transform 'ToPosition'
			if (Vector3.Distance(t.position, ToPosition) > 0.1f)
			{
				// Lerp by deltaTime*speed covers a fraction of the remaining gap each frame, so it
				// slows near the end; the 0.1 threshold lets it finish.
				if (smooth)
				{
					//linear lerping
					t.position = Vector3.Lerp(t.position, ToPosition, Time.deltaTime * speed);
				}
				else
				{
					// Moves at a constant speed units per second and cannot overshoot.
					t.position = Vector3.MoveTowards(t.position, ToPosition, Time.deltaTime * speed);
				}
			}
			else
			{
				//negative movement approach
				negativemovement = true;
			}
		}
		else
		{
			//if distance between objet's tranform distance and destination transform 'Startposition'
			if (Vector3.Distance(t.position, StartPosition) > 0.1f)
			{
				if (smooth)
				{
					//linear lerping
					t.position = Vector3.Lerp(t.position, StartPosition, Time.deltaTime * speed);
				}
				else
				{
					//linear movement towards the destination
					t.position = Vector3.MoveTowards(t.position, StartPosition, Time.deltaTime * speed);
				}
			}
			else
			{
				//positive movement approach
				negativemovement = false;
			}
		}
	}
}
