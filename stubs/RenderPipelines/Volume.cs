// Stand-in for Unity's render pipeline Core (UnityEngine.Rendering): volumes, their profiles, components and parameters as plain
// holders of their values; nothing is rendered. A volume's profile is its own copy of the shared profile, made when first asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
        VolumeProfile m_InternalProfile;

        public VolumeProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                        foreach (var c in sharedProfile.components)
                            if (c != null) m_InternalProfile.components.Add(Instantiate(c));
                }
                return m_InternalProfile;
            }
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    [Serializable]
    public class VolumeParameter<T>
    {
        [SerializeField] protected T m_Value;
        [SerializeField] bool m_OverrideState;
        public VolumeParameter(T value, bool overrideState) { m_Value = value; m_OverrideState = overrideState; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        public bool overrideState { get => m_OverrideState; set => m_OverrideState = value; }
    }

    [Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    // A value kept at or above its minimum.
    [Serializable]
    public class MinFloatParameter : FloatParameter
    {
        [SerializeField] float m_Min;
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { m_Min = min; }
        public override float value { get => m_Value; set => m_Value = Math.Max(value, m_Min); }
    }

    // A value kept within its minimum and maximum.
    [Serializable]
    public class ClampedFloatParameter : FloatParameter
    {
        [SerializeField] float m_Min, m_Max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { m_Min = min; m_Max = max; }
        public override float value { get => m_Value; set => m_Value = Math.Min(Math.Max(value, m_Min), m_Max); }
    }
}
