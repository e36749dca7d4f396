[UnityEngine.RequireComponent(typeof(EntityBase))]
[UnityEngine.DisallowMultipleComponent]
public class EntitySaviorHealth : EntityHealth
{
    #region Methods (public)
    public override void OnTeamSelected()
    {
        /* Saviors don't need to use the BattleManager to supply Shared/Local Data since their
         * hp/armor is supplied through AssignData */
    }

    public void AssignData(float maxHealth, float maxArmor)
    {
        localData.maxHealth = maxHealth;
        localData.maxArmor = maxArmor;
        DataAssigned();
    }
    #endregion
}
