/*
 * Each time the object is enabled it shows the widget with the number of TimedUpgradePool items,
 * or hides it when the pool is empty. The count is not refreshed while the object stays enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeCount : MonoBehaviour
{  
    public UILabel CountLabel;
    public GameObject widget;

    public void OnEnable()
    {
        List<TimedUpgradeItem> items = TimedUpgradePool.GetItems();
        if (items.Count > 0)
        {
            widget.SetActive(true);
            CountLabel.text = items.Count.ToString();
        }
        else
        {
            widget.SetActive(false);
        }
    }
}
