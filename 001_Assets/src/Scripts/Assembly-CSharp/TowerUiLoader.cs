/*
 * Builds the tower menu for one foundation: LoadTowerButtons gets the UI player's spawnable towers
 * and creates one TowerButton for each, and each button closes the menu when clicked. Touching
 * nothing, or the follow target reporting the menu not visible, also closes it. Closing disables
 * child buttons, runs the closed callback and starts the fade, and tweenComplete destroys the
 * object afterwards. setOnClosedAction has to be called before any close, because closeMenu calls
 * the callback without checking it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TowerUiLoader : MonoBehaviour
{
    public GameObject towerButton;
    Transform towerButtonParent;
    public UIGrid towerButtonGrid;
    System.Action onMenuClosed;

    void Awake()
    {
        // The grid's transform is cached here as the parent for every button that loadButtons
        // creates.
        towerButtonParent = towerButtonGrid.transform;
    }

    public void OnEnable()
    {
        InputManager.Instance.onNothingTouched += NoSelectedTouch;
    }

    public void OnDisable()
    {
        // Paired with the subscription in OnEnable, so a disabled or destroyed menu stops reacting
        // to empty touches.
        InputManager.Instance.onNothingTouched -= NoSelectedTouch;
    }

    public void NoSelectedTouch(Vector2 pos)
    {
        closeMenu();
    }

    public void LoadTowerButtons(int foundationId)
    {
        int player = BattleManager.uiPlayerId;
        List<SpawnTowerData> SpawnTowers = BattleManager.Instance.GetPlayerSpawnTowerData(player);
        loadButtons(player, foundationId, SpawnTowers);
    }

    public void setTarget(Transform trans)
    {
        UIFollowTarget followTarget = GetComponent<UIFollowTarget>();

        if(followTarget != null)
        {
            followTarget.setTransform(trans);
            // Assigned with =, so this replaces any earlier visibility handler on the follow
            // target.
            followTarget.onChange = OnMenuVisibleChange;
        }
    }

    private void OnMenuVisibleChange(bool isVisible)
    {
        if (!isVisible)
        {
            closeMenu();
        }
    }

    public void setOnClosedAction(System.Action onClosed)
    {
        onMenuClosed = onClosed;
    }

    void ClickedATower()
    {
        closeMenu();
    }

    public void closeMenu()
    {
        //Disable buttons and tween.
        for(int i = 0; i < transform.childCount; i++)
        {
            // Only direct children of this object that carry a UIButton are disabled.
            UIButton disableButton = transform.GetChild(i).GetComponent<UIButton>();
            if (disableButton != null)
            {
                disableButton.isEnabled = false;
            }
        }
        
        onMenuClosed();

        TweenAlpha fade = GetComponent<TweenAlpha>();
        if(fade != null)
        {
            // Enabling the TweenAlpha starts the fade. Without one, the menu is not faded here.
            fade.enabled = true;
        }
    }

    public void tweenComplete()
    {
        // Destroying the menu object also removes every button created under it.
        GameObject.Destroy(gameObject);
    }


    #region Private
    private void loadButtons(int playerId, int foundationId, List<SpawnTowerData> spawnTowers)
    {
        int count = spawnTowers.Count;
        for (int i = 0; i < count; i++)
        {
            var towerDataToSpawn = spawnTowers[i];
            var newObj = (GameObject)Object.Instantiate(towerButton, Vector3.zero, Quaternion.identity);
            TowerButton button = newObj.GetComponent<TowerButton>();
            button.AssignTower(playerId, foundationId, towerDataToSpawn);
            button.setOnClickAction(ClickedATower);
            newObj.transform.parent = towerButtonParent;
            newObj.transform.localPosition = Vector3.zero;
            // The button's scale is copied from the parent's local scale rather than set to one.
            newObj.transform.localScale = towerButtonParent.localScale;
        }
    }
    #endregion
}
