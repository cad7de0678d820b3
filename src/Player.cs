using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The light that the player steers: it walks to the floor point under a touch, dies once, and
/// finishes at the exit.
/// </summary>
public class Player : MonoBehaviour
{
    public delegate void PlayerDied();
    public static event PlayerDied died;

    /// <summary>
    /// Set before a restart, so the next start shows the tooltip guide once.
    /// </summary>
    public static bool Tooltip;
    public static int ChoosenColor;

    public bool alive = true;
    // Inactive child holding TooltipAgent
    public GameObject tooltip;

    NavMeshAgent a;
    FieldOfView fov;
    GameManager gm;
    RaycastHit hit;

    // Found in Awake, because GameManager's Start can already switch eco mode on.
    void Awake()
    {
        a = GetComponent<NavMeshAgent>();
        fov = GetComponentInChildren<FieldOfView>();
    }

    void Start()
    {
        gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        if (Tooltip)
        {
            Tooltip = false;
            tooltip.SetActive(true);
        }
    }

    void Update()
    {
        // The touch goes to the floor point under it.
        if (alive && Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            SetTo(hit.point);
        }
    }

    public void SetTo(Vector3 v)
    {
        a.SetDestination(v);
    }

    public void EcoMode(bool active)
    {
        if (active) fov.FindAllObstacles();
    }

    // The exit was reached
    public void success()
    {
        alive = false;
        gm.Success();
    }

    public void KillByLaser()
    {
        die();
    }

    public void TimeIsOut()
    {
        die();
    }

    // A shielded player's collider is a trigger, so enemies don't reach here then.
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Enemy")
        {
            die();
        }
    }

    void die()
    {
        // The player dies once.
        if (!alive) return;
        alive = false;
        a.enabled = false;
        if (died != null) died();
        gm.Fail();
    }
}
