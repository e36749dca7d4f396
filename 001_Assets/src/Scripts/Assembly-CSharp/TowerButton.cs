/*
 * Shows one tower choice for a foundation and, when clicked, broadcasts a prepared spawn command
 * and then any registered callbacks. AssignTower must run first: it builds the command that
 * OnClick and the per-frame enable check both read. It also fills in the labels and sets the first
 * disabled state.
 */
using UnityEngine;

public class TowerButton : MonoBehaviour
{
    public UIButton button;
    public UILabel type; 
    public UILabel cost;

    CommandSpawnTower _commandSpawnTower;
    System.Action onClick;

    public void AssignTower(int playerId, int foundationId, SpawnTowerData towerDataToSpawn)
    {
        _commandSpawnTower = new CommandSpawnTower(playerId, foundationId, towerDataToSpawn.type);
        string entityStr = PersistentDataManager.GetEntityTypeString(towerDataToSpawn.type);
        // Removing "Special", the race name and numerals, then lowercasing, lets every variant of
        // a tower share one localization key.
        entityStr = entityStr.Replace("Special", string.Empty).Trim();
        entityStr = Utils.RemoveRaceNameFromEntityStr(entityStr);
        entityStr = Utils.RemoveNumeralsFromEntityStr(entityStr);
        type.text = Localization.Get(entityStr.ToLower());
        cost.text = towerDataToSpawn.spawnCost.ToString();

        bool canSpawn = BattleManager.Instance.CanSpawnTower(playerId, foundationId, towerDataToSpawn.type);
        if (!canSpawn)
            button.SetState(UIButtonColor.State.Disabled, true);
    }

    public void setOnClickAction(System.Action action)
    {
        // Callbacks are added with +=, so each registered action runs on every click.
        onClick += action;
    }

    void OnClick()
    {
        // The command goes out before the callbacks, so a callback that closes the menu runs after
        // the spawn request is sent.
        CommandController.Instance.BroadcastCommand(_commandSpawnTower);
        if (onClick != null)
            onClick();
    }

    void Update()
    {
        UpdateCanClickButton();
    }

    private void UpdateCanClickButton()
    {
        // Without a BattleManager the last enabled state stays as it was.
        if (BattleManager.Exists)
        {
            bool canSpawn = BattleManager.Instance.CanSpawnTower(_commandSpawnTower.PlayerId, _commandSpawnTower.towerId, _commandSpawnTower.towerType);
            button.isEnabled = canSpawn;
        }
    }
}
