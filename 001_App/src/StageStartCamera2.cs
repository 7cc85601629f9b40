/*
 * Moves this object between two camera poses taken from child objects. The first-time initializer
 * stores the instance in the static Instance and deactivates it. Each initialization reads the
 * first two children of pointStartCameraPosition into CamInfo records, which deactivates those
 * children, and resets the counter. Each update advances the counter by deltaTime up to a cap and,
 * while both poses exist, eases position and Euler rotation from the first pose to the second.
 */
using UnityEngine;
using UniRx;
using Rensaren.GameFrame;
using Rensaren.Core;


[AddComponentMenu("App/Launcher/Cartridge/StageStartCamera2")]
public class StageStartCamera2 : LauncherCartridgeBase<StageStartCamera2> {
    /// <summary>
    /// Holds whichever instance ran its first-time initializer last.
    /// </summary>
    public static StageStartCamera2 Instance = null;

    /// <summary>
    /// カメラの情報を扱うクラス
    /// </summary>
    private class CamInfo {
        GameObject _camera;
        public Vector3 _position;
        public Vector3 _rotation;
        /// <summary>
        /// Takes the child's world position and Euler rotation, lets a StageStartCameraParam on it
        /// override the rotation, and then deactivates the child.
        /// </summary>
        public CamInfo(GameObject camera) {
            _camera = camera;
            _position = camera.transform.position;
            _rotation = camera.transform.rotation.eulerAngles;

            StageStartCameraParam param = camera.GetComponent<StageStartCameraParam>();
            if(param != null) {
                _rotation = param.CameraRotation;
            }

            camera.SetActive(false);
        }
    }

    static readonly float AnimationTime = 180.0f;
    [Header("補間時間(f)")]
    [SerializeField]
    private float easeTime = AnimationTime;
    [SerializeField]
    [Header("補間方法")]
    private Tweening.EaseType easeType = Tweening.EaseType.EaseInOutQuad;

    [Header("開始演出のカメラ")]
    [SerializeField]
    private GameObject pointStartCameraPosition = null;

    float easeCounter = 0.0f;
    StageStartCamera2.CamInfo[] _camera = new CamInfo[2];

    public override void Register() {
        Entry(
            _firstTimeInitialize,
            _initialize,
            null,
            null,
            null,
            null,
            null,
            _update
        );
    }

    void _firstTimeInitialize(Unit a) {
        Instance = this;
        ComponentExtensions.SetActive(this, false);
    }

    void _initialize(bool a) {
        // Both slots are cleared first, so with fewer than two children no motion runs.
        _camera[0] = _camera[1] = null;

        if (pointStartCameraPosition != null) {
            var tf = pointStartCameraPosition.transform;
            if(tf.childCount >= 1) {
                _camera[0] = new StageStartCamera2.CamInfo(tf.GetChild(0).transform.gameObject);
            }
            if(tf.childCount >= 2) {
                _camera[1] = new StageStartCamera2.CamInfo(tf.GetChild(1).transform.gameObject);
            }
        }

        easeCounter = 0;

        // A zero easeTime would make the cap zero and the rate a division by zero, so it becomes
        // 1, which gives a cap of 0.03.
        if (easeTime == 0.0f) {
            easeTime = 1.0f;
        }
    }

    private void OnEnable() {
    }
    private void OnDisable() {
    }

    void _update(float deltaTime) {
        // Converts easeTime into the counter's cap: the default 180 gives 180·30/1000 = 5.4. The
        // counter stops there, so the rate runs from 0 to 1 and then holds at 1.
        float easeFrame = easeTime * 30.0f / 1000.0f;
        if (easeCounter < easeFrame) {
            easeCounter += deltaTime;
            if (easeCounter > easeFrame) {
                easeCounter = easeFrame;
            }
        }
        if(_camera[0] != null && _camera[1] != null) {
            var rate = easeCounter / easeFrame;
            transform.position = Tweening.Ease(easeType, rate, _camera[0]._position, _camera[1]._position);

            var rot0 = _camera[0]._rotation;
            var rot1 = _camera[1]._rotation;
            // Rotation is eased as an Euler angle vector and converted back with Quaternion.Euler.
            var rot2 = Tweening.Ease(easeType, rate, rot0, rot1);
            transform.rotation = Quaternion.Euler(rot2);
        }

    }
}
