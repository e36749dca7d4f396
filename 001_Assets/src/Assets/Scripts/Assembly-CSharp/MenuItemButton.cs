/*
 * Holds a menu item's sprite, description heading, description and level.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

public class MenuItemButton : MonoBehaviour
{
	public UISprite itemSprite;

	public string descriptionHeading;

	public string description;

	public int level;
}
