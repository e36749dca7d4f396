/*
 * Animates a UIGrid's cell spacing, width or height by the grid's arrangement, from
 * startingDistance toward finalDistance after startDelay. Awake applies the starting spacing,
 * Update eases it each frame and asks the grid to reposition, and ResetGridAnimation rearms the
 * values.
 */
using UnityEngine;

public class UIGridAnimator : MonoBehaviour
{

    public UIGrid gridObject;
    public float duration, startingDistance, finalDistance, startDelay, totalTime;
    public bool isHorizontal;

    void Awake()
    {
        if (gridObject == null)
        {
            gridObject = gameObject.GetComponent<UIGrid>();
        }
        if (gridObject == null)
        {
            Debug.LogError("UIGridAnimator on " + gameObject.name + " NEEDS a UIGrid Script attached");
        }
        else
        {
            isHorizontal = gridObject.arrangement == UIGrid.Arrangement.Horizontal ? true : false;
            if (isHorizontal)
            {
                gridObject.cellWidth = startingDistance;
            }
            else
            {
                gridObject.cellHeight = startingDistance;
            }
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (duration >= 0f)
        {
            if (startDelay <= 0f)
            {
                if (isHorizontal)
                {
                    // Lerp clamps the remaining duration to 0..1 as t: after
                    // ResetGridAnimation(true) the first step gives 375 + 705 × 0.7 = 868.5,
                    // nearing 375 as duration falls.
                    gridObject.cellWidth = Mathf.Lerp(finalDistance, startingDistance, duration);
                }
                else
                {
                    gridObject.cellHeight = Mathf.Lerp(finalDistance, startingDistance, duration);
                }
                duration -= Time.deltaTime;
                gridObject.repositionNow = true;
            }
        }

        if (startDelay > 0f)
        {
            startDelay -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Sets values only; the grid's spacing changes on the next Update once the delay ends.
    /// </summary>
    public void ResetGridAnimation(bool animateIn)
    {
        if (animateIn)
        {
            duration = 0.7f;
            startingDistance = 1080f;
            finalDistance = 375f;
            startDelay = 0.2f;
        }
        else
        {
            duration = 0.7f;
            startingDistance = 375f;
            finalDistance = 1080f;
            startDelay = 0f;
        }
    }

}
