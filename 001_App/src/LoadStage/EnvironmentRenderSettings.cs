using UnityEngine;
using UnityEngine.Rendering;

namespace LoadStage
{
    /// <summary>
    /// A copy of the RenderSettings (lighting, reflection, fog) that a skybox scene brings, so they can be
    /// put back on the scene that is active later.
    /// </summary>
    public class EnvironmentRenderSettings
    {
        public float ambientSkyboxAmount;
        public float haloStrength;
        public int defaultReflectionResolution;
        public DefaultReflectionMode defaultReflectionMode;
        public int reflectionBounces;
        public float reflectionIntensity;
        public Texture customReflection;
        public SphericalHarmonicsL2 ambientProbe;
        public Light sun;
        public Material skybox;
        public Color subtractiveShadowColor;
        public float flareStrength;
        public Color ambientLight;
        public Color ambientGroundColor;
        public Color ambientEquatorColor;
        public Color ambientSkyColor;
        public AmbientMode ambientMode;
        public float fogDensity;
        public Color fogColor;
        public FogMode fogMode;
        public float fogEndDistance;
        public float fogStartDistance;
        public bool fog;
        public float ambientIntensity;
        public float flareFadeSpeed;
    }
}
