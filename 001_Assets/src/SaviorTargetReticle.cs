/*
 * Player-coloured targeting marker that tracks the mouse on the ground plane until the left button
 * is released, then is destroyed after deathTime seconds. The dying flag halts tracking and keeps
 * Kill from starting a second countdown, while Cancel destroys the object at once.
 */
using UnityEngine;
using System.Collections;

public class SaviorTargetReticle : MonoBehaviour
{
    private int playerId;
    protected float deathTime;
    protected bool dying;

    public void Initialize(int player, float deathTime = 0)
    {
        this.playerId = player;
        this.deathTime = deathTime;
        TintMaterials();
    }
    
    protected void TintMaterials()
    {
        Color itemColor = BattleManager.Instance.GetPlayerColor(playerId);
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rends.Length; ++i)
        {
            Renderer rend = rends[i];
            // Reading material gives each renderer its own material instance, so tinting one
            // reticle does not recolour others that share the asset.
            rend.material.SetColor("_TintTex", itemColor);
        }
    }

    protected virtual void LateUpdate()
    {
        if (dying) return;

        Camera c = NGUITools.FindCameraForLayer(0);
        Ray r = c.ScreenPointToRay(Input.mousePosition);

        Vector3 result;
        // The plane passes through the world origin with an upward normal; if the ray misses it,
        // the last pose is kept but release is still checked.
        if(UtilsMath.RayPlaneIntersection(out result, r, Vector3.up, Vector3.zero))
        {
            // Position
            transform.position = result;

            // Rotation
            Vector3 eulers = c.transform.rotation.eulerAngles;
            // Keeping only yaw makes the reticle lie flat while facing the camera's heading.
            eulers.x = eulers.z = 0;
            transform.rotation = Quaternion.Euler(eulers);
        }
        
        // Release
        if (Input.GetMouseButtonUp(0))
        {
            Kill();
        }
    }

    public void Cancel()
    {
        StopAllCoroutines();
        DestroyObject(this.gameObject);
    }

    public void Kill()
    {
        if(!dying)
        {
            dying = true;
            StartCoroutine(Dying());
        }
    }

    
    protected virtual IEnumerator Dying()
    {
        yield return new WaitForSeconds(deathTime);
        DestroyObject(this.gameObject);
    }
}
