/*
 * Switches a tower between its under-construction and finished visuals. ConstructionStarted shows
 * the construction object, plays the construction sound in 3D after its delay, and hands
 * ActivateFinishEffect to InvokeAsCoroutine. ConstructionFinished starts an AnimateAlpha tween on
 * the construction object if one is present, then swaps to the finished object.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TowerBase : MonoBehaviour
{
    public Transform towerTopPosition;

    public GameObject constructingMode;
    public GameObject finishedMode;

    public string constructionSound;
    [Range(0, 3)]
    public float constructionSoundDelay;
    public float finishEffectOffsetTime;
    public GameObject finishEffectPrefab;
    public Vector3 finishEffectSpawnPosOffset;
    

    public void ConstructionStarted(float buildTime)
    {
        constructingMode.SetActive(true);
        finishedMode.SetActive(false);

        if (constructionSound != null)
        {
            MasterAudio.PlaySound3DAndForget(constructionSound, gameObject.transform, false, 1.0f, 1.0f, constructionSoundDelay);
        }

        // The finish effect's time is offset from the build time and clamped at zero: build 5 with
        // offset -1 gives 4, while offset -7 gives 0.
        float endTime = Mathf.Max(0f, buildTime + finishEffectOffsetTime);
        this.InvokeAsCoroutine(ActivateFinishEffect, endTime);
    }

    public void ActivateFinishEffect()
    {
        Vector3 spawnPos = transform.position + finishEffectSpawnPosOffset;
        ObjectPool.Spawn(finishEffectPrefab, spawnPos, (Quaternion.identity));
    }
    
    public void ConstructionFinished()
    {
        AnimateAlpha animateAlpha = constructingMode.GetComponent<AnimateAlpha>();
        if(animateAlpha != null)
        {
            animateAlpha.Tween(1f, 0f, 1f);
        }
        constructingMode.SetActive(false);
        finishedMode.SetActive(true);
    }
}
