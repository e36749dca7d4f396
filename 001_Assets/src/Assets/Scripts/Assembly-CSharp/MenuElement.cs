/*
 * Abstract base for menu entries holding a sprite, name and description; the properties simply
 * read and write the protected fields that subclasses also use.
 */
using UnityEngine;

public abstract class MenuElement : MonoBehaviour
{
	protected UISprite elementSprite;

	protected string elementName;

	protected string elementDescription;

	public string ElementDescription
	{
		get
		{
			return elementDescription;
		}
		set
		{
			elementDescription = value;
		}
	}

	public string ElementName
	{
		get
		{
			return elementName;
		}
		set
		{
			elementName = value;
		}
	}

	public UISprite ElementSprite
	{
		get
		{
			return elementSprite;
		}
		set
		{
			elementSprite = value;
		}
	}
}
