// Stand-in for the UI tween plug-in's EasyTween: no tween runs; the object shows or hides at once.
using UnityEngine;

public class EasyTween : MonoBehaviour
{
    public GameObject target;

    /// <summary>Shows the hidden object, or hides it when shown.</summary>
    public void OpenCloseObjectAnimation() => target.SetActive(!target.activeSelf);
}
