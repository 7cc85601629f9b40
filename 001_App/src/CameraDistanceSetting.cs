/*
 * A serializable pair of camera distance in metres and interpolation time in seconds, plus a
 * component that carries one such pair for stage placement. IsEqual compares the pair field by
 * field with Mathf.Approximately, so values within float rounding still count as equal, and a null
 * argument never does. Reset, which Unity calls when the component is added or reset in the
 * editor, gives it a fresh parameter holding the defaults 4.4 and 0.5.
 */
using UnityEngine;
using Rensaren.GameFrame;
using App.Core;

/// <summary>
/// カメラ接近視野パラメータ.
/// </summary>
[System.Serializable]
public sealed class CameraDistanceSettingParameter {
    /// <summary>
    /// 新規カメラ距離（m）プロパティ.
    /// </summary>
    public float NewDistance { get { return m_newDistance; } }
    /// <summary>
    /// 内挿期間（秒）プロパティ.
    /// </summary>
    public float TransitionDuration { get { return m_transitionDuration; } }

    [UnityEngine.Header("新規カメラ距離（m）")]
    [UnityEngine.SerializeField] private float m_newDistance = 4.4f;
    [UnityEngine.Header("内挿期間（秒）")]
    [UnityEngine.SerializeField] private float m_transitionDuration = 0.5f;

    /// <summary>
    /// 同等か.
    /// </summary>
    /// <param name="_otherParam">比較対象</param>
    public bool IsEqual(CameraDistanceSettingParameter _otherParam) {
        // NULLチェック
        if (_otherParam == null) {
            return false;
        }
        // パラメータ比較
        if (!Mathf.Approximately(_otherParam.NewDistance, m_newDistance)) {
            return false;
        }
        if (!Mathf.Approximately(_otherParam.TransitionDuration, m_transitionDuration)) {
            return false;
        }
        // Reached only when both distance and duration match within float tolerance.
        return true;
    }
}

/// <summary>
/// タイム配置用に,プレイヤーに対して視野接近するパラメータ.
/// </summary>
[AddComponentMenu("App/ForStage/CameraDistanceSetting")]
public sealed class CameraDistanceSetting : GameFrameBehaviour {
    /// <summary>
    /// パラメータプロパティ.
    /// </summary>
    public CameraDistanceSettingParameter Param { get { return m_param; } }
    /// <summary>
    /// 視野接近パラメータ.
    /// </summary>
    [SerializeField] CameraDistanceSettingParameter m_param;
    /// <summary>
    /// Reset.
    /// </summary>
    private void Reset() {
        m_param = new CameraDistanceSettingParameter();
    }
}
