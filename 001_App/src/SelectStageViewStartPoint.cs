/*
 * Lets the player fly a temporary camera and place a start marker, then returns the marker's
 * position. GetStartPos clones the given camera and marker, fades in, and polls _GetInputVec every
 * Update until it returns a non-zero vector. It then fades out, destroys both clones and returns
 * that vector. Each poll turns the camera from the right stick and moves it from the left stick. A
 * or left mouse places the marker ahead of and below the camera. A later frame returns the
 * position once the marker's StartPosCollision has a point.
 */
using System.Threading;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using Cartridge = Rensaren.GameFrame.Cartridge;
using Fader= Rensaren.GameFrame.Cartridge.Fader;

internal class SelectStageViewStartPoint
{
    private readonly float          CameraMoveSpeed = 2f;

    private readonly Vector3     PointObjectFowardVec = new Vector3(0f, 0f, 4f);
    private          Quaternion _vRotation            = Quaternion.Euler(90f, 0f, 0f);
    private          Quaternion _hRotation            = Quaternion.identity;
    private          float      m_xAngle      = 0.0f;
    /// <summary>
    /// m_xAngle is yaw and m_yAngle is pitch. Pitch starts at 70, the clamp maximum, which is 70
    /// degrees about the x axis.
    /// </summary>
    private          float      m_yAngle = 70;
    private const    float      kXRotationMax = 70f;
    private const float kXRotWeight = 1f;
    private const float kYRotWeight = 2.5f;
        
    private GameObject                  _startPointObj   { get; set; }
    private Camera                      _startPointCamera{ get; set; }
    private Fader                       _Fader => GameFrame.GetCartridge<Fader>();
    private Cartridge.GFCInput          _GfcInput => GameFrame.GetCartridge<Cartridge.GFCInput>();

    public async UniTask<Vector3> GetStartPos(Camera cam,GameObject pointObj, CancellationToken token = default)
    {
        var pos = Vector3.zero;
        // Clones are used so the passed-in camera and marker are never moved; both clones are
        // destroyed before returning.
        _startPointObj = GameObject.Instantiate(pointObj);
        _startPointCamera = GameObject.Instantiate(cam);
            
        _Fader.FadeInBlack(1f);

        // Waits one second, matching the fade, before input is polled.
        await UniTask.Delay(System.TimeSpan.FromSeconds(1), false, PlayerLoopTiming.Update, token);
        // WaitWhile keeps waiting while the predicate is true, that is, while pos is zero. A
        // marker exactly at the world origin therefore counts as no result.
        await UniTask.WaitWhile(() =>
        {
            pos = _GetInputVec();
            if (pos == Vector3.zero) return true;
            return false;
        }, PlayerLoopTiming.Update, token);


        _Fader.FadeOutBlack(1f);
        await UniTask.Delay(System.TimeSpan.FromSeconds(1), false, PlayerLoopTiming.Update, token);
            
        Object.Destroy(_startPointObj);
        Object.Destroy(_startPointCamera.gameObject);

        return pos;
    }

    private Vector3 _GetInputVec()
    {
        // A zero return keeps GetStartPos waiting.
        if (_startPointCamera == null) return Vector3.zero;

        _startPointCamera.transform.rotation = RotateCamera();
        _startPointCamera.transform.position += MoveCameraPosition();

        if (_GfcInput.Button(Cartridge.GFCInput.ButtonType.A) || _GfcInput.MouseButton(Cartridge.GFCInput.MouseButtonType.Left))
        {
            // Marker position = camera position + one unit down + the camera rotation applied to
            // (0,0,4), which is four units ahead along the view.
            _startPointObj.transform.position = _startPointCamera.transform.position + Vector3.down + _startPointCamera.transform.rotation * PointObjectFowardVec;
            _startPointObj.SetActive(true);
            return Vector3.zero;
        }

        // ハズレ値
        if ( _startPointObj.GetComponent<StartPosCollision>().point == null)
        {
            _startPointObj.SetActive(false);
            return Vector3.zero;
        }

        // Reached only on frames without the press, after the collision component has set a point.
        return _startPointObj.transform.position;
    }
    
    private Quaternion RotateCamera()
    {
        var axis = _GfcInput.Axis(Cartridge.GFCInput.AxisType.RightAxis);
        // deltaTime scaled by ConstSettings.UnitFrameRate, so the weights act per frame at that
        // rate rather than per second.
        float delta     =Time.deltaTime * App.ConstSettings.UnitFrameRate;
        // Yaw (weight 2.5) is unbounded; pitch (weight 1, axis inverted) is clamped to ±70.
        m_xAngle          += axis.x * delta * kYRotWeight;
        m_yAngle          += -axis.y * delta * kXRotWeight;
        m_yAngle          =  Mathf.Clamp(m_yAngle, -kXRotationMax, kXRotationMax);
        // Cross((0,0,-1),(0,1,0)) evaluates to (1,0,0), so pitch is about world x.
        var axisV         = Vector3.Cross(-Vector3.forward.normalized, Vector3.up);
        var rotationDelta = Quaternion.AngleAxis(m_yAngle, axisV);
        // Pitch is applied first and yaw about world up second, so the camera never rolls.
        return Quaternion.AngleAxis(m_xAngle, Vector3.up) * rotationDelta;
    }
    
    private Vector3 MoveCameraPosition()
    {
        // Only one direction applies per call, with x checked before y. Strafing moves 1 unit and
        // forward or back moves 2 units per call, not scaled by deltaTime.
        if (_GfcInput.Axis(Cartridge.GFCInput.AxisType.LeftAxis).x > 0)
        {
            return _startPointCamera.transform.rotation * Vector3.right;
        }
        else if (_GfcInput.Axis(Cartridge.GFCInput.AxisType.LeftAxis).x < 0)
        {
            return _startPointCamera.transform.rotation * Vector3.left;
        }
        else if (_GfcInput.Axis(Cartridge.GFCInput.AxisType.LeftAxis).y > 0)
        {
            return _startPointCamera.transform.rotation * Vector3.forward * CameraMoveSpeed;
        }
        else if (_GfcInput.Axis(Cartridge.GFCInput.AxisType.LeftAxis).y < 0)
        {
            return _startPointCamera.transform.rotation * Vector3.back * CameraMoveSpeed;
        }

        return Vector3.zero;
    }
}
