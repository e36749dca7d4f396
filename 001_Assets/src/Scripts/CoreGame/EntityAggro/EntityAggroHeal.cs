using UnityEngine;

//For healer towers that check if a target has lost health
public class EntityAggroHeal : EntityAggro
{
    protected override bool TargetNotValid(EntityBase enemyEntity)
    {
        return base.TargetNotValid(enemyEntity) || HasFullHealth(enemyEntity);
    }

    bool HasFullHealth(EntityBase enemyEntity)
    {
        return enemyEntity.GetCurrentHealth() >= enemyEntity.GetTotalHealth();
    }

}
