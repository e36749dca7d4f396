/*
 * A capture meter: setProgress sets the fill amount (0 to 1), setColor tints the meter, and
 * setTarget passes a transform to an attached UIFollowTarget.
 */
using UnityEngine;

public class TowerCaptureProgress : MonoBehaviour
{
    public UISprite backgroundSprite, meterSprite;

    public void setProgress(float captureProgressAmount)
    {
        meterSprite.fillAmount = captureProgressAmount;
    }

    public void setColor(Color color)
    {
        meterSprite.color = color;
    }

    public void setTarget(Transform trans)
    {
        UIFollowTarget followTarget = GetComponent<UIFollowTarget>();

        if(followTarget != null)
        {
            followTarget.setTransform(trans);
        }
    }
}
