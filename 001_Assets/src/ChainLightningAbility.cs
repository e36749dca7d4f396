/*
 * Once data is set, replaces the attack's bullet prefab with one loaded from Resources by the
 * ability data's alternate bullet path.
 */
using UnityEngine;

class ChainLightningAbility : AbilityBase {

	
	public override void SetAbilityData (AbilityData data)
	{
        EntityAttack ea = gameObject.GetComponent<EntityAttack>();
        if (ea != null)
        {
            ea.BulletPrefab = UnityEngine.Resources.Load<GameObject>(data.altnernateBullet);
        }
	}

}
