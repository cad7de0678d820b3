/*
 * Runs a swipe-then-tap tutorial. A UI slider drags the player toward the swipe icon while guide
 * arrows fade out at set progress points. Reaching 0.75 sends the player to the first target and
 * fades the swipe icon, which then brings up the tap icon. Hiding the tap icon and calling
 * GoToExit send the player on toward the second target. Fading is done by Show and Hide coroutines
 * that ease an Image's colour once per frame, and the player reference found in Start must exist
 * before any of the public calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public Transform to;
    public Transform to2;
    public Image SwipeIm;
    public Image TapIm;
    public Image BlackFade;
    public Image firstTouch;
    /// <summary>
    /// Six arrows, hidden in order as the slider passes 0.05, 0.15, 0.3, 0.4, 0.55 and 0.65.
    /// </summary>
    public Image[] Arrows = new Image[6];
    public Slider SwipeSlider;
    bool firstTouchT;
    public Animator a;
    /// <summary>
    /// Set once the slider reaches 0.75; after that every call takes the finishing branch.
    /// </summary>
    bool reached = false;
    float minValue = 0f;
    /// <summary>
    /// Set when the tap icon starts hiding, so a Show still running on it stops early and leaves
    /// its colour alone.
    /// </summary>
    bool taptap = false;
    Player p;

    public void SetPosition()
    {
        // Once the value is at or past 0.75, or reached is already set, the player goes to the
        // final target instead of following the icon.
        if (SwipeSlider.value < 0.75f && !reached)
        {
            if (SwipeSlider.value < minValue)
            {
                SwipeSlider.value = minValue;
                minValue = SwipeSlider.value - 0.05f;
            }
            else
            {
                minValue = SwipeSlider.value;
            }
            p.SetTo(SwipeIm.transform.position);
            minValue = SwipeSlider.value;
            if(SwipeSlider.value > 0.05f)
            {
                StartCoroutine(Hide(Arrows[0], 4f));
            }
            if (SwipeSlider.value > 0.15f)
            {
                StartCoroutine(Hide(Arrows[1], 4f));
            }
            if (SwipeSlider.value > 0.3f)
            {
                StartCoroutine(Hide(Arrows[2], 4f));
            }
            if (SwipeSlider.value > 0.4f)
            {
                StartCoroutine(Hide(Arrows[3], 4f));
            }
            if (SwipeSlider.value > 0.55f)
            {
                StartCoroutine(Hide(Arrows[4], 4f));
            }
            if (SwipeSlider.value > 0.65f)
            {
                StartCoroutine(Hide(Arrows[5], 4f));
            }
        }
        else
        {
            reached = true;
            p.SetTo(to.position);
            StartCoroutine(Hide(SwipeIm, 1.5f));
            for(int i = 0; i < Arrows.Length; i++)
            {
                StartCoroutine(Hide(Arrows[i], 4f));
            }
        }
    }

    public void HideFirstSwipeTut()
    {
        if (!firstTouchT)
        {
            StartCoroutine(Hide(BlackFade, 3f));
            firstTouchT = true;
        }
    }

    public void GoToExit()
    {
        p.SetTo(to2.position);
        StartCoroutine(Hide(TapIm, 4f));
    }

    IEnumerator Show(Image im, float speed)
    {
        if(im == TapIm)
        {
            im.enabled = true;
        }
        while (im.color.a < 0.95f & !taptap)
        {
            im.color = Color.Lerp(im.color, Color.white, Time.deltaTime * speed);
            yield return null;
        }
        // The animator is switched on however the loop ended, even after an early stop.
        a.enabled = true;
        if (!taptap)
        {
            im.color = Color.white;
        }
    }

    public void HideTap()
    {
        StartCoroutine(Hide(TapIm, 3f));
    }

    IEnumerator Hide(Image im, float speed)
    {
        if(im == TapIm)
        {
            taptap = true;
        }
        // Fades to transparent white, except the black overlay, which goes to transparent black.
        Color c = new Color(1f, 1f, 1f, 0f);
        if(im == BlackFade)
        {
            c = Color.clear;
        }
        while (im.color.a > 0.05f)
        {
            im.color = Color.Lerp(im.color, c, Time.deltaTime * speed);
            yield return null;
        }
        im.color = c;
        // The tap prompt appears half a second after the swipe icon is gone.
        if(im == SwipeIm)
        {
            SwipeIm.enabled = false;
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(Show(TapIm, 1f));
        }
        if(im == BlackFade)
        {
            BlackFade.enabled = false;
        }
    }

    private void Start()
    {
        // Needs an object tagged Player with a Player component.
        p = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }

    public void SwipeEnd()
    {
        
    }

    void Update()
    {
        
    }
}
