/*
 * Rebuilds the upgrade list each time the screen is entered. Old rows are removed, the current
 * timed upgrades are fetched, and each becomes a display-only row. Every suggestion prefab is then
 * appended below them, and the table is laid out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeScreen : UIScreen
{
	public UITable TableList;
	public UIScrollView scrollview;
	public GameObject rowPrefab;
	public GameObject[] rowSuggestionPrefabs;

	private List<TimedUpgradeItem> _upgradesList;

	public override void OnEnter()
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("Upgrades");
		}
		NGUITools.DestroyChildren(TableList.transform);
		_upgradesList = TimedUpgradePool.GetItems();
		CreateWidgets();
		// Lays out again after about one frame (at 60 fps), since Unity destroys the old rows only
		// at frame end.
		this.InvokeAsCoroutine(TableList.Reposition, 0.016f);
	}

	private void CreateWidgets()
	{
		for (int i = 0; i < _upgradesList.Count; i++)
		{
			TimedUpgradeItem u = _upgradesList[i];
			CreateWidget(u);
		}
		if (rowSuggestionPrefabs != null)
		{
			int num = default(int);
			while (num < rowSuggestionPrefabs.Length)
			{
				NGUITools.AddChild(TableList.gameObject, rowSuggestionPrefabs[num]);
				num++;
			}
		}
		TableList.Reposition();
	}

	private void CreateWidget(TimedUpgradeItem u)
	{
		if (u == null)
			return;
		GameObject instantiatedItem = NGUITools.AddChild(TableList.gameObject, rowPrefab);
		TimedUpgradeWidget timedUpgradeWidget = instantiatedItem.GetComponent<TimedUpgradeWidget>();
		// A row without this component stays in the table but shows no upgrade.
		if (!(timedUpgradeWidget != null))
			return;
		timedUpgradeWidget.SetMode(TimedUpgradeWidget.Mode.DisplayOnly);
		timedUpgradeWidget.SetTimedItem(u);
	}
}
