/*
 * An area bullet that damages repeatedly instead of once: on hit it starts a timer that deals area
 * damage every bulletEffectRate seconds, with or without falloff as the shared data chooses. After
 * bulletLifetime it stops its coroutines and recycles. GetUpgradeData loads the damage-over-time
 * values after the base data.
 */
using UnityEngine;

public class BulletAoeDot : BulletAoe {
    protected BulletDotLocalData dotLocalData = new BulletDotLocalData();

    public override void GetUpgradeData(EntityBase entity) {
        base.GetUpgradeData(entity);
        BattleManager.Instance.GetEntityLocalData<BulletDotLocalData>(entity, dotLocalData);
    }

    protected override void DamageTarget() {
        if (aoeSharedData.bulletAreaFalloff) {
            AoeDotFalloff();
        } else {
            AoeDot();
        }
    }

    protected void AoeDot() {
        // The first tick comes after one interval, not at once; with rate 0.5 and lifetime 2,
        // ticks fall at 0.5, 1, 1.5 and perhaps 2 seconds.
        this.InvokeRepeatingAsCoroutine(AoEDamage, dotLocalData.bulletEffectRate, dotLocalData.bulletEffectRate);
        this.InvokeAsCoroutine(() => {
            // This stops the repeating tick and also every other coroutine running on this
            // component.
            StopAllCoroutines();
            RecycleBullet();
        }, dotLocalData.bulletLifetime);
    }

    protected void AoeDotFalloff() {
        this.InvokeRepeatingAsCoroutine(AoEDamageFalloff, dotLocalData.bulletEffectRate, dotLocalData.bulletEffectRate);
        this.InvokeAsCoroutine(() => {
            StopAllCoroutines();
            RecycleBullet();
        }, dotLocalData.bulletLifetime);
    }
}
