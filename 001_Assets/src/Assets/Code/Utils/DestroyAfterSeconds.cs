/*
 * Schedules the destruction of its own GameObject seconds after Start, using InvokeAsCoroutine.
 */
using System;
using UnityEngine;

public class DestroyAfterSeconds : MonoBehaviour {
  public float seconds;

  void Start() {
    this.InvokeAsCoroutine(() => UnityEngine.Object.Destroy(gameObject), seconds);
  }
}
