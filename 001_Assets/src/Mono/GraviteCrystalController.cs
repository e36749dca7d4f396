/*
 * Forwards crystal destruction and health-percentage updates unchanged to the inherited
 * damage-state controller methods.
 */
using UnityEngine;

public class GraviteCrystalController : AnimatedDamageStateController
{

    public void SetCrystalDestroyed()
    {
        SetDestroyed();
    }

    public void SetCrystalState(float healthPerc)
    {
        SetDamageState(healthPerc);
    }

}
