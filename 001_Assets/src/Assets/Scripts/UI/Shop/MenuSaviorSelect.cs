/*
 * Fills a shop entry with a savior's sprite and its remaining uses, and can play an unlock
 * particle effect. SetSaviorSprite hides the sprite for None; otherwise it looks up the sprite
 * name in persistent data and shows the use-count badge only when the player has more than zero
 * uses.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Random = UnityEngine.Random;

public class MenuSaviorSelect : MonoBehaviour {
    public UISprite SaviorSprite;
    public ParticleSystem unlockFX;
    public UILabel saviorUses;
    public GameObject itemUses;


    public void PlayFX() {
        if (unlockFX != null) {
            unlockFX.gameObject.SetActive(true);
        }

        if (unlockFX != null) {
            unlockFX.Play();
        }
    }

    /// <summary>
    /// Calling with no argument means None, which hides the sprite and leaves the uses badge as it
    /// is.
    /// </summary>
    public void SetSaviorSprite(SaviorType type = SaviorType.None) {
        switch (type) {

            case SaviorType.None:
                SaviorSprite.gameObject.SetActive(false);
                return;
            default:
                SaviorSprite.gameObject.SetActive(true);
                string saviorSprite = SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorEntry(type, "spriteName");
                // If the lookup returns null, the sprite keeps its previous name.
                if (saviorSprite != null) {
                    SaviorSprite.spriteName = saviorSprite;
                } if (itemUses != null && SingletonMonobehavior<PlayerData>.Exists) {
                    var usesCount = SingletonMonobehavior<PlayerData>.Instance.GetSaviorCount(type);
                    if (usesCount > 0) {
                        itemUses.SetActive(true);
                        if(saviorUses != null) {
                        saviorUses.text = usesCount.ToString();
                        }
                    } else {
                        itemUses.SetActive(false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Parameterless form that clears the sprite.
    /// </summary>
    public void SetSaviorSpriteAction() {
        SetSaviorSprite(SaviorType.None);
    }

}
