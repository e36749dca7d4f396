/*
 * Fades the alpha of this object's renderer material between two values over time; Tween stores
 * the settings and starts a per-frame coroutine.
 */
using System.Collections;
using UnityEngine;

public class AnimateAlpha : MonoBehaviour
{
    private float mFrom = 0f;

    private float mTo = 0f;
    private float mTimeDuration = 0f;

    public void Tween(float fromAlpha, float toAlpha, float timeDuration)
    {
        mFrom = fromAlpha;
        mTo = toAlpha;
        mTimeDuration = timeDuration;

        SetAlpha(fromAlpha);
        StartCoroutine(FadeAlpha());
    }

    private void SetAlpha(float red)
    {
        // Only values above 1 are clamped; lower ones pass through unchanged.
        if (red > 1.0f)
        {
            red = 1.0f;
        }

        Color c = this.GetComponent<Renderer>().material.color;
        c.a = red;
        this.GetComponent<Renderer>().material.color = c;
    }

    private IEnumerator FadeAlpha()
    {
        // Remaining time counts down, so the lerp factor rises from 0; duration 2 with 1.5 left
        // gives 0.25.
        for (var i = mTimeDuration; i > 0; i -= Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(mFrom, mTo, 1f - i / mTimeDuration));
            yield return null;
        }
    }
}
