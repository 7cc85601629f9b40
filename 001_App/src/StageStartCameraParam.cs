/*
 * Per-camera rotation override: StageStartCamera2 uses CameraRotation, in Euler angles, in place
 * of the camera object's own rotation.
 */
using UnityEngine;

[AddComponentMenu("App/Launcher/Cartridge/StageStartCameraParam")]
public class StageStartCameraParam : Rensaren.GameFrame.GameFrameBehaviour {
    [Header("カメラ角度")]
    [SerializeField]
    public Vector3 CameraRotation = Vector3.zero;
}
