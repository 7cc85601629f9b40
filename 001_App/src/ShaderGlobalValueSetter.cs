/*
 * Copies inspector-tuned shading values into global shader properties of the same names every
 * frame. Any shader that reads these globals follows edits made at runtime. Each Update overwrites
 * whatever other code set for these names. Start does nothing, and no value is checked or changed
 * before it is passed on.
 */
using UnityEngine;

public class ShaderGlobalValueSetter : MonoBehaviour
{
    /// <summary>
    /// RangeAttribute limits only the inspector slider; values set from code pass through
    /// unclamped.
    /// </summary>
    [UnityEngine.RangeAttribute(0, 1)][SerializeField] private float _Shadow_0Position = 0.9f;
    [UnityEngine.RangeAttribute(0, 1)][SerializeField] private float _Shadow_0Range    = 0.5f;

    [UnityEngine.RangeAttribute(0, 1)][SerializeField] private float _Shadow_1Position = 0.5f;
    [UnityEngine.RangeAttribute(0, 1)][SerializeField] private float _Shadow_1Range    = 0.1f;

    [UnityEngine.HeaderAttribute("【影の調整】")]
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _Shadow_0Color;
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _Shadow_1Color;

    [UnityEngine.HeaderAttribute("【AOの調整】")]
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _AOColor;

    [UnityEngine.HeaderAttribute("【ワールド方向から色をつける】")]
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _WorldDirectionShadowColor;
    /// <summary>
    /// Passed as-is without normalizing; the zero default stays zero unless set.
    /// </summary>
    [SerializeField] private Vector3 _WorldDirection = new Vector3(0f, 0f, 0f);
    [UnityEngine.RangeAttribute(0, 1)][SerializeField] private float _ShadowIntensity = 1f;

    [UnityEngine.HeaderAttribute("【ワールド位置でグラデーションを入れる】")]
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _WorldPositionTopColor;
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _WorldPositionBottomColor;
    /// <summary>
    /// The inspector allows -100 to 100 for this height value.
    /// </summary>
    [UnityEngine.RangeAttribute(-100, 100)][SerializeField] private float _WorldPositionY = 0.01f;
    [UnityEngine.RangeAttribute(0, 0.2f)][SerializeField] private float _WorldPositionColorIntensity;
    /// <summary>
    /// The inspector minimum equals the 0.3 default.
    /// </summary>
    [UnityEngine.RangeAttribute(0.3f, 2)][SerializeField] private float _WorldGradationColorContrast = 0.3f;

    [UnityEngine.HeaderAttribute("【フレネルカラー】")]
    [UnityEngine.ColorUsageAttribute(true, true)][SerializeField] private Color _FresnelColor;
    [UnityEngine.RangeAttribute(0, 20)][SerializeField] private float _FresnelPower;

    void Start()
	{

	}

	// Update is called once per frame
	void Update ()
    {
        // SetGlobalVector receives _WorldDirection through the Vector3-to-Vector4 conversion,
        // which sets w to 0.
        Shader.SetGlobalColor("_Shadow_0Color", _Shadow_0Color);
        Shader.SetGlobalFloat("_Shadow_0Position", _Shadow_0Position);
        Shader.SetGlobalFloat("_Shadow_0Range", _Shadow_0Range);

        Shader.SetGlobalColor("_Shadow_1Color", _Shadow_1Color);
        Shader.SetGlobalFloat("_Shadow_1Position", _Shadow_1Position);
        Shader.SetGlobalFloat("_Shadow_1Range", _Shadow_1Range);

        Shader.SetGlobalColor("_AOColor", _AOColor);

        Shader.SetGlobalColor("_WorldDirectionShadowColor", _WorldDirectionShadowColor);
        Shader.SetGlobalVector("_WorldDirection", _WorldDirection);
        Shader.SetGlobalFloat("_ShadowIntensity", _ShadowIntensity);

        Shader.SetGlobalColor("_WorldPositionTopColor", _WorldPositionTopColor);
        Shader.SetGlobalColor("_WorldPositionBottomColor", _WorldPositionBottomColor);
        Shader.SetGlobalFloat("_WorldPositionY", _WorldPositionY);
        Shader.SetGlobalFloat("_WorldPositionColorIntensity", _WorldPositionColorIntensity);
        Shader.SetGlobalFloat("_WorldGradationColorContrast", _WorldGradationColorContrast);

        Shader.SetGlobalColor("_FresnelColor", _FresnelColor);
        Shader.SetGlobalFloat("_FresnelPower", _FresnelPower);
    }
}
