/*
 * On Awake, turns off anti-aliasing and stops the screen from dimming or sleeping.
 */
using UnityEngine;

public class Framerate : MonoBehaviour {

  protected void Awake() {
    QualitySettings.antiAliasing = 0;
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
  }

}
