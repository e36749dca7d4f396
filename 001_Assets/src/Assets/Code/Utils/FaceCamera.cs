/*
 * Each LateUpdate turns the object so its forward axis points opposite the battle camera's view
 * direction, facing it toward the camera. It does nothing when there is no battle manager or
 * camera.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {
  public void LateUpdate() {
    if(!enabled) {
      return;
    }

    if (SingletonMonobehavior<BattleManager>.Exists == false) {
      return;
    }

    var battleCamera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();

    if (battleCamera == null) {
      return;
    }

    Transform camTransform = battleCamera.GetCameraTransform();

    var lookPos = transform.position - camTransform.forward;
    transform.LookAt(lookPos);
  }
}
