/*
 * On the first drag start, runs every listed EventDelegate and then removes this component, so
 * later drags trigger nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragDeployDelegate : MonoBehaviour {
  public List<EventDelegate> onDragStart = new List<EventDelegate>();

  public void OnDragStart() {
    var callbacks = onDragStart;

    if (callbacks != null) {
      EventDelegate.Execute(onDragStart);
    }

    Object.Destroy(this);
  }
}
