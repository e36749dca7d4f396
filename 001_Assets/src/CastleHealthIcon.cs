/*
 * Shows a team's castle damage as a radial fill and flashes an overlay sprite when that damage
 * grows. Awake picks sprite names by the tracked team's race. Start waits for the battle manager
 * and caches the castle entity, and Update compares that entity's health with the fill each frame.
 * Flash runs are counted in shared fields: FlashAnimation starts a play, and
 * FlashAnimationFinished either replays it or resets the counters and hides the overlay. Clicking
 * moves the battle camera using the team index.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Allows the health icon to update and animate correctly depending on the current race_type of the
/// team being tracked. It also checks if the persistent data manager is initialized.
/// If it was not then no updates are made.
/// </summary>
public class CastleHealthIcon : MonoBehaviour
{
	//----------------------------------------------------------------------
	//This code belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    public int teamToTrack;
    public UISprite healthFillSprite;
    /// <summary>
    /// Overlay that is hidden at rest and shown only while a flash plays; after each Update its
    /// fill matches healthFillSprite.
    /// </summary>
    public UISprite healthFlashSprite;
    public UISprite healthBackSprite;
    
    /// <summary>
    /// Null until Start finds the castle, and Update does nothing before then.
    /// </summary>
    private EntityBase healthComponent;

    public float hitAnimLength = 0.25f;

    /// <summary>
    /// Threshold on the damage fill, not on health: with 0.9, long flashing starts only once the
    /// fill already exceeds 0.9, that is, under 10% health remains.
    /// </summary>
    public float longFlashPercentage = 0.9f;
    /// <summary>
    /// Seconds of flashing wanted in the long case; Update divides it by the tween duration to get
    /// a play count.
    /// </summary>
    public float longFlashTime = 5f;
    /// <summary>
    /// Plays started in the current flash run and how many the run needs; FlashAnimationFinished
    /// resets them to 0 and 1 when a run ends.
    /// </summary>
    private int FlashAnimCount = 0;
    private int TotalFlashAnimCountNeeded = 1;
	
	//----------------------------------------------------------------------
	//This function belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    void Awake()
    {
        // Both singletons must exist; otherwise the sprites keep the names set in the scene.
        if (SingletonMonobehavior<PersistentDataManager>.Exists )
        {
            if (SingletonMonobehavior<BattleManager>.Exists)
            {
                var race = SingletonMonobehavior<BattleManager>.Instance.GetTeamData(teamToTrack).race;
                // The flash sprite gets the race's icon with the true flag, while fill and back
                // share the false variant; the flash stays hidden until damage occurs.
                if (healthFlashSprite != null)
                {
                    healthFlashSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetEnemyCastleHealthIcon(race, true);
					healthFlashSprite.gameObject.SetActive( false );
				}
                if (healthFillSprite != null )
                    healthFillSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetEnemyCastleHealthIcon(race, false);

                if (healthBackSprite != null)
                    healthBackSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetEnemyCastleHealthIcon(race, false);
            }
        }
    }

	//----------------------------------------------------------------------
	//This function belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    IEnumerator Start()
    {
		// Find the castle entity
		while( SingletonMonobehavior<BattleManager>.Exists == false )
			yield return null;

		// Reached only after the wait loop sees the battle manager; caching the castle entity here
		// switches Update on.
		var castle = SingletonMonobehavior<BattleManager>.Instance.GetPlayerCastle( teamToTrack );
		healthComponent = castle.CastleEntity;

		// Zero fill means no damage is drawn; the first Update then sets the real value.
		healthFlashSprite.fillAmount = healthFillSprite.fillAmount = 0;
    }

	//----------------------------------------------------------------------
	//This function belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    public void onClick()
    {
        // Exits when no BoxCollider is attached; the collider is only checked, not used.
        var col = GetComponent<BoxCollider>();
        if (col == null)
            return;

        // The team index itself is the camera target, so team 0 gives 0 and team 1 gives 1.
        float percentage = teamToTrack;

        var cam = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();
        if (cam == null)
            return;

        cam.AutoMoveToPercent(percentage);
    }
	
	//----------------------------------------------------------------------
	//This function belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    void Update()
    {
        if (healthComponent != null)
        {
            //check the percentage and update accordingly if the percentage has changed
            var health = healthComponent.GetCurrentHealth();
            var total = healthComponent.GetTotalHealth();
            // Example: 30 of 120 health gives 0.25, so the fill becomes 0.75, the fraction lost.
            var percentage = health / total;

            // Approximately keeps small float differences from counting as a change.
            if (!Mathf.Approximately(1f - healthFillSprite.fillAmount, percentage))
            {
                // Flash only when damage grew; healing just lowers the fill.
                if (1f - percentage > healthFillSprite.fillAmount)
                {
                    // Uses the fill from before this hit, so with the default 0.9 a castle that
                    // still had over 10% health gets one play.
                    if (healthFillSprite.fillAmount <= longFlashPercentage)
                    {
                        FlashAnimation();
                    }
                    else
                    {
                        var tweenAlpha = healthFlashSprite.gameObject.GetComponent<TweenAlpha>();
                        float duration = 1;
                        if (tweenAlpha != null)
                        {
                            duration = tweenAlpha.duration;
                        }
                        // Example: 5 seconds over a 0.5 second tween gives 10 plays. A missing
                        // TweenAlpha falls back to duration 1, though FlashAnimation then plays
                        // nothing.
                        TotalFlashAnimCountNeeded = (int)(longFlashTime / duration);
                        FlashAnimation();
                    }
                }

                // Both sprites are set together so the overlay covers exactly the new damage.
                healthFlashSprite.fillAmount = healthFillSprite.fillAmount = 1f - percentage;
            }
        }
    }

	//----------------------------------------------------------------------
	//This function belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    private void FlashAnimation()
    {
        if (healthFlashSprite)
        {
            // Stops once the run's count is reached; the counter only increases when a tween
            // actually plays.
            if (FlashAnimCount != TotalFlashAnimCountNeeded)
            {
                healthFlashSprite.gameObject.SetActive(true);

                var tweenAlpha = healthFlashSprite.gameObject.GetComponent<TweenAlpha>();
                if (tweenAlpha != null)
                {
                    tweenAlpha.PlayForward();

                    FlashAnimCount += 1;
                }
            }
        }		
    }

	//----------------------------------------------------------------------
	//This function belongs to CastleHealthIcon
	//----------------------------------------------------------------------
    public void FlashAnimationFinished()
    {
        if (healthFlashSprite)
        {
            var tweenAlpha = healthFlashSprite.gameObject.GetComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                // Picked up quite a few nre's here, so its got some safety checks

                tweenAlpha.enabled = false;
                // Disabling and rewinding lets the next PlayForward start from the first frame.
                tweenAlpha.ResetToBeginning();

                // Replays until the needed count is reached, so a run of 10 calls FlashAnimation
                // nine more times from here.
                if (FlashAnimCount != TotalFlashAnimCountNeeded)
                {
                    tweenAlpha.enabled = true;
                    FlashAnimation();
                    return;
                }
                else
                {
                    // Resetting to 1 makes the next hit a single flash unless Update asks for a
                    // long run again.
                    TotalFlashAnimCountNeeded = 1;
                    FlashAnimCount = 0;
                }
            }

            // Also reached when no TweenAlpha exists, so the overlay does not stay visible.
            healthFlashSprite.gameObject.SetActive(false);
        }		
    }
}
