/*
 * Store screen that adds nothing to base UIScreen creation.
 */
using UnityEngine;

public class StoreSelectScreen : UIScreen
{
  public override void OnCreate(object contextData)
  {
    base.OnCreate(contextData);
  }
}
