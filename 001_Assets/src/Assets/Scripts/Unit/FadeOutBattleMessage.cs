/*
 * Hides a battle message after rewinding every tween on it, so its tweens start over when it is
 * shown again.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Random = UnityEngine.Random;

class FadeOutBattleMessage : MonoBehaviour {
    public void DisableBattleMessage() {
        var posTweens = gameObject.GetComponents<UITweener>();

        foreach( var tween in posTweens ) {
            tween.ResetToBeginning();
        }
        gameObject.SetActive( false );
    }
}
