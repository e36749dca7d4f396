/*
 * Mine-style attack that loops the attack animation. Once the attack interval has passed, it fires
 * the base attack and then kills its own entity.
 */
using UnityEngine;

//for a Mine, only explodes over the target and spawn particle bullet
public class EntityAttackChargeExplode : EntityAttack
{
    protected override void OnSelectTarget(EntityBase targetEntity)
    {
        base.OnSelectTarget(targetEntity);

        if (targetEntity==null)
            myEntity.PlayAnimation(AnimationNames.ATTACK,WrapMode.Loop,null,false);
    }

    protected override void AttackTarget()
    {
        float timeUntilAttackFxFinished =
            myEntity.PlayAnimation(AnimationNames.ATTACK, WrapMode.Loop, null, false);

        float timeUntilDestroyed = localData.timeBetweenAttacks;

        // After timeBetweenAttacks, OnAttack runs the base attack and then ends the entity.
        this.InvokeAsCoroutine(OnAttack, timeUntilDestroyed);
    }

    protected override void OnAttack()
    {
        base.OnAttack();

        myEntity.OnDeath();
    }
}
