/*
 * Each LateUpdate, sets every material on this renderer one queue step after or before
 * widgetRelative's draw call, so it draws in front of or behind that widget.
 */
using UnityEngine;
using System; 

public class UISortBehavior : MonoBehaviour
{
	[NonSerialized] Renderer myRenderer;
	
	public enum Order
	{
		Infront,
		Behind
	}
	
	public Order RenderOrder;
	public UIWidget widgetRelative;

	void Awake()
	{
		myRenderer = GetComponent<Renderer>();
	}
	
	void LateUpdate()
	{
		if (widgetRelative != null)
		{
			if (widgetRelative.drawCall != null) 
			{
				// A draw call at queue 3000 gives 3001 for Infront and 2999 for Behind.
				int OrderValue = widgetRelative.drawCall.renderQueue + ((RenderOrder == Order.Infront)? 1 : -1);
				Material[] materials = myRenderer.materials;
				for (int i = 0; i < materials.Length; i++)
				{
					Material material = materials[i];
					material.renderQueue = OrderValue;
				}
			}
		}
	}
}
