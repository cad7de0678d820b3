/*
 * Builds a flat mesh around this object each physics step and collects points where rays reach
 * obstacle corners. Start records the height and wraps every object tagged "Obstacle" in a Box
 * holding its four footprint corners at that height. FixedUpdate calls Draw, which fills a 50-slot
 * vertex array with nine fixed points on a square of half-width viewRadius, then appends each
 * corner a ray reaches directly. OnDrawGizmos marks the latest vertices.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    GameObject[] temp;
    Box[] Obstacles;
    public float viewRadius = 7f;
    [Range(0, 360)]
    public float viewAngle = 360;
    /// <summary>
    /// Static so the nested Box can read it; all Shadow instances share it, and the latest Start
    /// sets it.
    /// </summary>
    static float yPos;

    MeshFilter viewMeshFilter;
    Mesh viewMesh;
    Transform t;
    /// <summary>
    /// Stays null until the first FixedUpdate, which is why OnDrawGizmos returns early.
    /// </summary>
    Vector3[] verticles;
    void OnDrawGizmos()
    {
        Gizmos.color = Color.black;

        if (verticles == null) return;

        for (int i = 0; i < verticles.Length; i++)
        {
            Gizmos.DrawSphere(verticles[i], 0.1f);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        t = transform;
        // Must be set before the Box objects below are built, since GetEdges reads it.
        yPos = t.position.y;

        viewMeshFilter = GetComponent<MeshFilter>();
        viewMesh = new Mesh();
        viewMesh.name = "View Mesh";

        viewMeshFilter.mesh = viewMesh;

        // Obstacles are gathered once, so objects tagged later are not included; each one needs a
        // BoxCollider for its corners.
        temp = GameObject.FindGameObjectsWithTag("Obstacle");
        Obstacles = new Box[temp.Length];

        for (int i = 0; i < Obstacles.Length; i++)
        {
            Obstacles[i] = new Box(temp[i].GetComponent<BoxCollider>());
        }
    }

    void Draw()
    {
        // Nine fixed points leave 41 slots for corner hits.
        verticles = new Vector3[50];
        // Only this point keeps the object's current height; the rest use the stored yPos.
        verticles[0] = transform.position;

        // With the object at x=0, z=0 and viewRadius 7, these four points are (-7,-7), (-7,7),
        // (7,-7) and (7,7) in x and z.
        verticles[1] = new Vector3(t.position.x - viewRadius, yPos, t.position.z - viewRadius);
        verticles[2] = new Vector3(t.position.x - viewRadius, yPos, t.position.z + viewRadius);
        verticles[3] = new Vector3(t.position.x + viewRadius, yPos, t.position.z - viewRadius);
        verticles[4] = new Vector3(t.position.x + viewRadius, yPos, t.position.z + viewRadius);

        verticles[5] = new Vector3(t.position.x - viewRadius, yPos, t.position.z);
        verticles[6] = new Vector3(t.position.x + viewRadius, yPos, t.position.z);

        verticles[7] = new Vector3(t.position.x, yPos, t.position.z - viewRadius);
        verticles[8] = new Vector3(t.position.x, yPos, t.position.z + viewRadius);

        RaycastHit hit;
        // Next free slot after the nine fixed points.
        int k = 9;
        for (int i = 0; i < Obstacles.Length; i++)
        {
            
           for (int j = 0; j < 4; j++)
            {
                Debug.DrawRay(transform.position, (Obstacles[i].points[j] - transform.position) * 2);
                // Corners farther than viewRadius are never reached, so they are never added.
                if (Physics.Raycast(transform.position, Obstacles[i].points[j] - transform.position, out hit, viewRadius))
                {
                    // Kept only when the first surface hit is the corner itself, within the small
                    // tolerance of Vector3 equality.
                    if (hit.point == Obstacles[i].points[j])
                    {
                        verticles[k] = hit.point;
                        k++;
                    }
                    else print("dd");
                }

            }
        }
        int xSize = 1; // termin in x direction
        int zSize = 1; // termin in z direction
        // With one cell the loop writes indices 0,2,1 and 1,2,3, so only vertices 0 to 3 are
        // drawn: the centre and three corners of the square.
        int[] triangles = new int[xSize * zSize * 6];
        for (int tri = 0, vert = 0, z = 0; z < zSize; z++, vert++)
        {
            for (int x = 0; x < xSize; x++, tri += 6, vert++)
            {
                triangles[tri] = vert;
                triangles[tri + 3] = triangles[tri + 2] = vert + 1;
                triangles[tri + 4] = triangles[tri + 1] = vert + xSize + 1;
                triangles[tri + 5] = vert + xSize + 2;
            }
        }

        viewMesh.Clear();

        // Unused vertex slots stay at the origin.
        viewMesh.vertices = verticles;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();
    }
    private void FixedUpdate()
    {

        Draw();
    }
    private class Box
    {
        public Vector3[] points;
        public Box(BoxCollider c)
        {
            points = GetEdges(c);
        }
        /// <summary>
        /// Uses the collider's world bounds, giving the four corners of its x-z footprint.
        /// </summary>
        Vector3[] GetEdges(BoxCollider thisBox)
        {
            Vector3[] edge = new Vector3[4] {
            new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.max.z),new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.min.z),
            new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.max.z),new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.min.z), };
            return edge;
        }
    }
}
