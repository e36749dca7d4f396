/*
 * Creates one progress bar per rail at Start, stacking prefab instances under this object and
 * binding each to its rail. Awake caches the transform first, and the rail manager singleton must
 * be ready by Start.
 */
using UnityEngine;

public class BattleProgressBar : MonoBehaviour
{
    public GameObject railBarPrefab;
    public float heightOffset = 5f;

    private RailProgressBar[] railProgressBars;
    private Transform trans;

    private void Awake()
    {
        trans = transform;
    }

    private void Start()
    {
        initRailBars();
    }

    private void initRailBars()
    {
        RailManager railManager = SingletonMonobehavior<RailManager>.Instance;
        int numberOfRails = railManager.GetNumberOfRails();
        // Indexed by rail id, so a skipped rail leaves a null slot.
        railProgressBars = new RailProgressBar[numberOfRails];
        float currOffset = 0;
        for (int id = 0; id < numberOfRails; ++id)
        {
            EntityRail currRail = railManager.GetRailFromId(id);
            if (currRail == null)
            {
                continue;
            }

            GameObject progressBarObj = Instantiate(railBarPrefab) as GameObject;
            if (progressBarObj == null)
            {
                Debug.LogError("Failed to instantiate rail_progress_bar");
                continue;
            }

            Transform barTrans = progressBarObj.transform;
            barTrans.parent = trans;
            barTrans.localPosition = new Vector3(0, currOffset, 0);
            // The bar copies this object's parent scale, so this object needs a parent.
            barTrans.localScale = trans.parent.localScale;

            RailProgressBar progressBar = progressBarObj.GetComponent<RailProgressBar>();
            progressBar.SetRail(currRail);
            railProgressBars[id] = progressBar;
            // The offset grows only for bars actually created, so skipped rails leave no gap: with
            // heightOffset 5, bars sit at 0, 5 and 10.
            currOffset += heightOffset;
        }
    }
}
