/*
 * Builds a fan-shaped view mesh every LateUpdate by casting rays across viewAngle against
 * obstacleMask. When two neighbouring rays disagree, a binary search between them places the
 * shadow edge. Ray density comes from meshResolution, and an optional eco mode rewrites it each
 * frame from the distance to the nearest obstacle. FindAllObstacles caches box-collider corners of
 * Obstacle- and Box-tagged objects for FindClosest2, while EcoMode and FindClosest measure to
 * object centres instead. Start must run first, since it sets t, the shared yPos and the mesh that
 * DrawFieldOfView fills.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
public class FieldOfView : MonoBehaviour
{
    public float viewRadius;                   // Радиус зрения
    [Range(0, 360)]
    public float viewAngle;                    // Угол зрения
    private Transform t;                       // Гизмо тени
    public LayerMask targetMask;               // Маски слоя
    public LayerMask obstacleMask;             

    [HideInInspector]
    public List<Transform> visibleTargets = new List<Transform>();   

    /// <summary>
    /// Rays per degree of viewAngle; with viewAngle 90 and 0.5 the fan has 45 steps of 2 degrees.
    /// </summary>
    public float meshResolution;               // Тенистость/прозраччность
    /// <summary>
    /// Number of halvings FindEdge makes between two disagreeing rays.
    /// </summary>
    public int edgeResolveIterations;          
    /// <summary>
    /// Largest change in hit distance between neighbouring rays that still counts as the same
    /// surface.
    /// </summary>
    public float edgeDstThreshold;

    public MeshFilter viewMeshFilter;
    private Mesh viewMesh;

    
    private GameObject[] StaticCubes;          // Обьекты которые блокируют обзор
    private GameObject[] RigidCubes;
    private Transform[] ObstaclesB;
    private Box[] Obstacles;
    private Vector3[] AllBounds;
    float MaxShadowRes = 2;
    public bool StartWihEco;
    /// <summary>
    /// Set once either eco routine starts; it blocks a second FindAllObstacles and keeps the
    /// distance coroutines looping.
    /// </summary>
    bool Eco = false;

    public void FindAllObstacles()
    {
        // Runs once, and only while the resolution is above 0.4.
        if (!Eco && meshResolution > 0.4)
        {
            // Найти все препятствия блокирующие обзор и установить в их рамки 
            StaticCubes = GameObject.FindGameObjectsWithTag("Obstacle");
            RigidCubes = GameObject.FindGameObjectsWithTag("Box");
            // Obstacle-tagged entries come first and Box-tagged ones follow, so FindClosest2 can
            // refresh just the tail from StaticCubes.Length on. Each tagged object needs a
            // BoxCollider.
            Obstacles = new Box[RigidCubes.Length + StaticCubes.Length];
            Eco = true;

            for (int i = 0; i < StaticCubes.Length; i++)
            {
                Obstacles[i] = new Box(StaticCubes[i].GetComponent<BoxCollider>());
            }
            for (int i = StaticCubes.Length, j = 0; j < RigidCubes.Length; i++, j++)
            {
                Obstacles[i] = new Box(RigidCubes[j].GetComponent<BoxCollider>());
            }
            // Four corners per obstacle, so obstacle k owns AllBounds[4k] to AllBounds[4k+3].
            AllBounds = new Vector3[Obstacles.Length * 4];
            UpdateDynamicObastacles(0);

            // Запустить со стороны кода
            StartCoroutine(FindClosest2());
        }
    }   

    // Обновить препятствия обзора
    private void UpdateDynamicObastacles(int i)
    {
        // Starts writing at the first corner slot of obstacle i; i = 0 fills the whole array,
        // while a larger i leaves earlier entries as they are.
        int j = i * 4;
        for (int k = i; k < Obstacles.Length; k++)
        {
            Vector3[] edges = Obstacles[k].GetEdges();
            for (int e = 0; e < edges.Length; e++)
            {
                AllBounds[j] = edges[e];
                j++;
            }
        }
    }

    // Найти ближайшие препятствия (Для Коробки) (с блоком области)
    IEnumerator FindClosest2()
    {
        while (Eco)
        {
            float closestD = viewRadius;
            for (int i = 0; i < AllBounds.Length; i++)
            {
                float d = Vector3.Distance(t.position, AllBounds[i]);
                if (d < closestD)
                {
                    closestD = d;
                }
            }
            // No corner inside the radius drops the fan to a coarse 0.5 rays per degree.
            if(closestD == viewRadius)
            {
                meshResolution = 0.5f;
            }
            else
            {
                // Closer corners give denser rays: a corner 5 units away yields 4 - 2.5 = 1.5, and
                // one 1 unit away yields 3.5, clamped to 2.
                meshResolution = 4 - (closestD * 0.5f);
                if (meshResolution > MaxShadowRes) meshResolution = MaxShadowRes;
            }
           
            yield return null;
            // Only Box-tagged entries are recomputed each frame; the Obstacle-tagged corners stay
            // as FindAllObstacles stored them.
            UpdateDynamicObastacles(StaticCubes.Length);            
        }
    }

    // Найти биллиоксы, перенести их в экмод (Старый вариант) (без соответсия сверткам)
    public void EcoMode()
    {
            // Найти все обьекты (box, obstacle)
            if (StartWihEco || meshResolution > 0.5 && !Eco)
            {
                // Найдя - сохранить их в отдельный массив
                Eco = true;
                // && binds tighter than ||, so StartWihEco alone is enough to enter this block,
                // whatever Eco is.
                StaticCubes = GameObject.FindGameObjectsWithTag("Obstacle");
                RigidCubes = GameObject.FindGameObjectsWithTag("Box");
                ObstaclesB = new Transform[RigidCubes.Length + StaticCubes.Length];


                // Same order as FindAllObstacles, obstacles first and boxes after, but only
                // transforms are kept and distances are taken to object centres.
                for (int i = 0; i < StaticCubes.Length; i++)
                {
                    ObstaclesB[i] = StaticCubes[i].transform;
                }
                for (int i = StaticCubes.Length, j = 0; j < RigidCubes.Length; i++, j++)
                {
                    ObstaclesB[i] = RigidCubes[j].transform;
                }

                // Запустить со стороны кода
                StartCoroutine(FindClosest());
            }     
    }

    // Найти ближайшие препятствия (для Bounds) (Старый вариант)
    IEnumerator FindClosest()
    {
        while (Eco)
        {
            float closestD = viewRadius;
            for (int i = 0; i < ObstaclesB.Length; i++)
            {
                float d = Vector3.Distance(t.position, ObstaclesB[i].position);
                if (d < closestD)
                {
                    closestD = d;
                }
            }
            // No clamp here: a centre 2 units away gives 5 - 1 = 4 rays per degree, and with
            // nothing in range closestD stays at viewRadius.
            meshResolution = 5 - (closestD * 0.5f);
            yield return null;
        }
    }

    // Дефолтные переменные
    void Start()
    {
        t = transform;
        // Every Box corner is projected to this height, so corner distances are measured in the
        // viewer's horizontal plane.
        yPos = t.position.y;
        viewMesh = new Mesh();
        viewMesh.name = "View Mesh";
        viewMeshFilter.mesh = viewMesh;
        // Если должна быть ECO
        if (StartWihEco)
            FindAllObstacles();
    }

    /// <summary>
    /// Static, so it is shared by every FieldOfView and holds the height from whichever Start ran
    /// last.
    /// </summary>
    static float yPos;

    // Рисовка
    void LateUpdate()
    {
        DrawFieldOfView();
    }
    
    // Логика ecos
    private class Box
    {
        private BoxCollider thisBox;
        public Box(BoxCollider c)
        {
            thisBox = c;
        }
        /// <summary>
        /// Returns the four corners of the collider's world bounds in the XZ plane, at height yPos.
        /// </summary>
        public Vector3[] GetEdges()
        {
            Vector3[] f = {new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.max.z),
            new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.min.z),
            new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.max.z),
            new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.min.z)};
            return f;
        }
    }

    // Отрисовка зрения
    void DrawFieldOfView()
    {
        // Для определения номера кадра
        int stepCount = Mathf.RoundToInt(viewAngle * meshResolution);

        // Для определения размера площади зрения
        float stepAngleSize = viewAngle / stepCount;
        
        // Each pass casts one ray. When consecutive rays differ in hit state, or both hit at
        // distances further apart than edgeDstThreshold, edge points are inserted before the new
        // ray's point.
        List<Vector3> viewPoints = new List<Vector3>();
        ViewCastInfo oldViewCast = new ViewCastInfo();

        // Найти виден ли объект в количестве кадров
        for (int i = 0; i <= stepCount; i++)
        {
            // Пересчет углов обзора
            float angle = t.eulerAngles.y - viewAngle / 2 + stepAngleSize * i;
            // Angles run from yaw - viewAngle/2 to yaw + viewAngle/2 inclusive, so stepCount + 1
            // rays are cast.
            ViewCastInfo newViewCast = ViewCast(angle);
            
            // Проверка на новый кадр
            if (i > 0)
            {
                // Определить препятствие?
                bool edgeDstThresholdExceeded = Mathf.Abs(oldViewCast.dst - newViewCast.dst) > edgeDstThreshold;

                // Если предыдущий новый кадр или если дистанция препятствия больше порог отдаленности
                if (oldViewCast.hit != newViewCast.hit || (oldViewCast.hit && newViewCast.hit && edgeDstThresholdExceeded))
                {
                    EdgeInfo edge = FindEdge(oldViewCast, newViewCast);
                    // A zero point means FindEdge never moved that bound, so it is left out of the
                    // fan.
                    if (edge.pointA != Vector3.zero)
                    {
                        viewPoints.Add(edge.pointA);
                    }
                    if (edge.pointB != Vector3.zero)
                    {
                        viewPoints.Add(edge.pointB);
                    }
                }

            }

            viewPoints.Add(newViewCast.point);
            oldViewCast = newViewCast;
        }

        // One extra vertex for the fan's centre; with 3 view points there are 4 vertices and 2
        // triangles, (0,1,2) and (0,2,3).
        int vertexCount = viewPoints.Count + 1;
        Vector3[] vertices = new Vector3[vertexCount];
        int[] triangles = new int[(vertexCount - 2) * 3];

        vertices[0] = Vector3.zero;

        // Создать площадь обзора
        for (int i = 0; i < vertexCount - 1; i++)
        {
            // Points are converted into this transform's local space, so the mesh follows it and
            // vertex 0 at the local origin sits on the viewer.
            vertices[i + 1] = t.InverseTransformPoint(viewPoints[i]);

            if (i < vertexCount - 2)
            {
                triangles[i * 3] = 0;
                triangles[i * 3 + 1] = i + 1;
                triangles[i * 3 + 2] = i + 2;
            }
        }

        // применение к Mesh
        viewMesh.Clear();

        viewMesh.vertices = vertices;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();
    }

    // Поиск края
    EdgeInfo FindEdge(ViewCastInfo minViewCast, ViewCastInfo maxViewCast)
    {
        // Bisects the angle between a pair of rays. The min side keeps probes that match
        // minViewCast's hit state within edgeDstThreshold, and the max side takes the rest. With 4
        // iterations, a 2 degree gap shrinks to 0.125 degrees.
        float minAngle = minViewCast.angle;
        float maxAngle = maxViewCast.angle;
        // Both start at Vector3.zero, which DrawFieldOfView reads as not found when every probe
        // fell on one side.
        Vector3 minPoint = Vector3.zero;
        Vector3 maxPoint = Vector3.zero;
        for (int i = 0; i < edgeResolveIterations; i++)
        {
            // Пересчет углов
            float angle = (minAngle + maxAngle) / 2;
            ViewCastInfo newViewCast = ViewCast(angle);

            // Определить препятствие?
            bool edgeDstThresholdExceeded = Mathf.Abs(minViewCast.dst - newViewCast.dst) > edgeDstThreshold;

            // Если ранее препятствие не могло быть получено, а сейчас и есть выполнить соотношение порогов
            if (newViewCast.hit == minViewCast.hit && !edgeDstThresholdExceeded)
            {
                minAngle = angle;
                minPoint = newViewCast.point;
            }
            else
            {
                maxAngle = angle;
                maxPoint = newViewCast.point;
            }
        }

        return new EdgeInfo(minPoint, maxPoint);
    }

    // Информация о препятствиях обзора
    ViewCastInfo ViewCast(Vector3 dir)
    {
        RaycastHit hit;

        // Информация при столкновении
        if (Physics.Raycast(t.position, dir, out hit, viewRadius, obstacleMask))
        {
            return new ViewCastInfo(true, hit.point, hit.distance, 0);
        }
        else
        {
            // The miss point lies dir * viewRadius away, so it reaches the full radius only when
            // dir has unit length; this overload always records angle 0.
            return new ViewCastInfo(false, t.position + dir * viewRadius, viewRadius, 0);
        }
    }
    
    ViewCastInfo ViewCast(float globalAngle)
    {
        Vector3 dir = DirFromAngle(globalAngle, true);
        RaycastHit hit;

        if (Physics.Raycast(t.position, dir, out hit, viewRadius, obstacleMask))
        {
            return new ViewCastInfo(true, hit.point, hit.distance, globalAngle);
        }
        else
        {
            return new ViewCastInfo(false, t.position + dir * viewRadius, viewRadius, globalAngle);
        }
    }

    public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
    {
        if (!angleIsGlobal)
        {
            angleInDegrees += t.eulerAngles.y;
        }
        // Angles are measured clockwise from +Z, as Unity yaw is: 0 degrees gives (0, 0, 1) and 90
        // gives (1, 0, 0). A local angle is first offset by the current yaw.
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }
    public struct ViewCastInfo
    {
        public bool hit;
        public Vector3 point;
        public float dst;
        public float angle;

        public ViewCastInfo(bool _hit, Vector3 _point, float _dst, float _angle)
        {
            hit = _hit;
            point = _point;
            dst = _dst;
            angle = _angle;
        }
    }

    public struct EdgeInfo
    {
        public Vector3 pointA;
        public Vector3 pointB;

        public EdgeInfo(Vector3 _pointA, Vector3 _pointB)
        {
            pointA = _pointA;
            pointB = _pointB;
        }
    }
}
