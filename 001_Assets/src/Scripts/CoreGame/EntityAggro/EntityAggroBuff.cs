using UnityEngine;

//A type of aggro designed to target specific TowerBuffTypes (i.e Heal, Gold, buffs, etc)
public class EntityAggroBuff : EntityAggro
{
    EntityAggroBuffData sharedData;

    public override void OnTeamSelected()
    {
        base.OnTeamSelected();
        BattleManager.Instance.GetEntitySharedData(myEntity, out sharedData);
    }

    protected override bool TargetNotValid(EntityBase targetEntity)
    {
        return base.TargetNotValid(targetEntity) || AlreadyHasBuffEffect(targetEntity);
    }

    private bool AlreadyHasBuffEffect(EntityBase enemyEntity)
    {
        return enemyEntity.HasBuffEffectType(sharedData.buffEffect);
    }
}

public class EntityAggroBuffData
{
    public BuffType buffEffect;
}
