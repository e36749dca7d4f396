/*
 * Shadows UnityEngine.Debug with a static class of the same name, so project calls to Debug.Log
 * and its kin reach the Unity console only in debug builds and do nothing in release builds.
 * DrawLine is the one call passed through without that check.
 */
using System;
using UnityEngine;

public static class Debug {
  // http://forum.unity3d.com/threads/hide-unity-debug-message-in-a-release-build.24505/#post-2982616
  public static void Break() {
    if (isDebugBuild()) {
      UnityEngine.Debug.Break();
    }
  }

  public static void Log(object message) {
    if (isDebugBuild()) {
      UnityEngine.Debug.Log(message);
    }
  }

  public static void Log(object message, UnityEngine.Object context) {
    if (isDebugBuild()) {
      UnityEngine.Debug.Log(message, context);
    }
  }

  public static void LogWarning(object message) {
    if (isDebugBuild()) {
      UnityEngine.Debug.LogWarning(message);
    }
  }

  public static void LogWarning(object message, UnityEngine.Object context) {
    if (isDebugBuild()) {
      UnityEngine.Debug.LogWarning(message, context);
    }
  }

  public static void LogError(object message) {
    if (isDebugBuild()) {
      UnityEngine.Debug.LogError(message);
    }
  }

  public static void LogError(object message, UnityEngine.Object context) {
    if (isDebugBuild()) {
      UnityEngine.Debug.LogError(message, context);
    }
  }

  /// <summary>
  /// Passes straight through with no build check; a duration of 0 draws the line for a single
  /// frame.
  /// </summary>
  public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.0f,
      bool depthTest = true) {
    UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
  }

  /// <summary>
  /// Reads UnityEngine.Debug.isDebugBuild on every call instead of caching it; it is also true when
  /// running in the editor.
  /// </summary>
  private static bool isDebugBuild() {
    return UnityEngine.Debug.isDebugBuild;
  }

  public static void LogException(Exception exception) {
    if (isDebugBuild() == true) {
      UnityEngine.Debug.LogException(exception);
    }
  }
}
