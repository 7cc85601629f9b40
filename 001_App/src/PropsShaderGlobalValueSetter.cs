/*
 * Pushes inspector-set prop shading values into global shader properties: AO color,
 * world-direction shadow color, a three-color world-height gradation, fresnel color and power, and
 * a dither threshold. Update sends all of them every frame, so edits in the inspector show at
 * once. They reach every shader that reads the same global names. The strings must match the
 * shader property names exactly, since Shader.SetGlobalColor and SetGlobalFloat write by name.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PropsShaderGlobalValueSetter : MonoBehaviour
{
    #region AOのパラメータ
    /// <summary>
    /// ColorUsage(true, true) shows an alpha channel in the picker and allows HDR values above 1.
    /// </summary>
    [Header("【AOの調整】")]
    [ColorUsage(true,true)]
    [SerializeField]
    private Color _global_propAOColor;
    #endregion

    #region ワールド方向のパラメータ
    [Header("【ワールド方向から色をつける】")]
    [ColorUsage(true, true)]
    [SerializeField]
    private Color _global_propWorldDirectionShadowColor;
    #endregion

    #region ワールド位置のパラメータ
    /// <summary>
    /// Offset, height and center blend shape the gradation, and the three colors and the intensity
    /// tint it; how they combine is decided by the shaders that read them.
    /// </summary>
    [Header("【ワールド位置でグラデーションを入れる】")]
    [SerializeField]
    private float _global_propWorldGradationPositionOffset;
    [SerializeField]
    private float _global_propWorldGradationHeight;
    [SerializeField]
    private float _global_propWorldGradationCenterBlend;
    [ColorUsage(true, true)]
    [SerializeField]
    private Color _global_propWorldGradationColorTop;
    [ColorUsage(true, true)]
    [SerializeField]
    private Color _global_propWorldGradationColorMiddle;
    [ColorUsage(true, true)]
    [SerializeField]
    private Color _global_propWorldGradationColorBottom;
    [SerializeField]
    private float _global_propWorldGradationColorIntensity;
    #endregion

    #region フレネルのパラメータ
    [Header("【フレネルカラー】")]
    [ColorUsage(true, true)]
    [SerializeField]
    private Color _global_propFresnelColor;
    [SerializeField]
    private float _global_propFresnelPower;

    #endregion
    #region ディザリングのパラメータ
    [Header("【ディザリング】")]
    [SerializeField]
    private float _global_propDitherThreshold;
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        #region AOのグローバルパラメータをセット
        // Values are resent every frame rather than once in Start, so a global changed by other
        // code is overwritten on the next frame.
        Shader.SetGlobalColor("_global_propAOColor", _global_propAOColor);
        #endregion

        #region  ワールド方向のグローバルパラメータをセット
        Shader.SetGlobalColor("_global_propWorldDirectionShadowColor", _global_propWorldDirectionShadowColor);
        #endregion

        #region ワールド位置のグローバルパラメータをセット
        Shader.SetGlobalFloat("_global_propWorldGradationPositionOffset", _global_propWorldGradationPositionOffset);
        Shader.SetGlobalFloat("_global_propWorldGradationHeight", _global_propWorldGradationHeight);
        Shader.SetGlobalFloat("_global_propWorldGradationCenterBlend", _global_propWorldGradationCenterBlend);
        Shader.SetGlobalColor("_global_propWorldGradationColorTop", _global_propWorldGradationColorTop);
        Shader.SetGlobalColor("_global_propWorldGradationColorMiddle", _global_propWorldGradationColorMiddle);
        Shader.SetGlobalColor("_global_propWorldGradationColorBottom", _global_propWorldGradationColorBottom);
        Shader.SetGlobalFloat("_global_propWorldGradationColorIntensity", _global_propWorldGradationColorIntensity);

        #endregion

        #region フレネルのグローバルパラメータをセット
        Shader.SetGlobalColor("_global_propFresnelColor",  _global_propFresnelColor);
        Shader.SetGlobalFloat("_global_propFresnelPower", _global_propFresnelPower);
        #endregion

        #region ディザリングのグローバルパラメータをセット
        // The dither threshold is passed through unchanged.
        Shader.SetGlobalFloat("_global_propDitherThreshold", _global_propDitherThreshold);
        #endregion
    }
}
