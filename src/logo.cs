using UnityEngine;
using UnityEngine.SceneManagement;

public class logo : MonoBehaviour
{
    public Animator a;
    public LevelsData gamedata;
    // Start is called before the first frame update
    void Start()
    {
        // Saved progress is loaded before the animation starts, so it is ready by the time the
        // menu opens.
        gamedata.LoadData();
        a.enabled = true;
    }

    /// <summary>
    /// Nothing here calls this, so it is presumably meant to be triggered at the end of the
    /// animation.
    /// </summary>
    public void load()
    {
        SceneManager.LoadScene("Menu");
    }
}
