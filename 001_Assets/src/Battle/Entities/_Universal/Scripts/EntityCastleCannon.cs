/*
 * Toggles a castle cannon between firing and idle, keeping the sibling aggro component's CanAggro
 * flag and the looping idle animation in step with one stored flag; Awake must cache both
 * components before SetCanFire is called.
 */
using UnityEngine;

[RequireComponent(typeof(EntityBase), typeof(EntityAggro))]
public class EntityCastleCannon : MonoBehaviour
{
    [System.NonSerialized]
    public EntityBase myEntity;

    private EntityAggro aggro;

    private bool cannonCanFire;

    protected void Awake()
    {
        myEntity = GetComponent<EntityBase>();
        aggro = GetComponent<EntityAggro>();
    }

    public void SetCanFire(bool cannonCanFire)
    {
        // Acts only on a change, so repeated calls do not restart the animation.
        if (cannonCanFire != this.cannonCanFire)
        {
            this.cannonCanFire = cannonCanFire;

            // enable or disable the castle aggro
            aggro.CanAggro = cannonCanFire;

            // play castle cannon animation
            string anim = cannonCanFire ? Globals.AnimationKey_IdleSelected : Globals.AnimationKey_Idle;
            myEntity.PlayAnimation(anim, WrapMode.Loop);
        }
    }
}
