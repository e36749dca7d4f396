/*
 * On click, only tests whether a world map controller singleton exists.
 */
using UnityEngine;

public class UnlockNextLevel : MonoBehaviour {
    private void OnClick() {
        if (SingletonMonobehavior<WorldMapController>.Exists) {
        }    
    }
}
