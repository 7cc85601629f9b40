using UnityEngine;


public class PhysicsBoneColliderCapsule : MonoBehaviour
{
    public float radius = 0.05f;
    public float height = 0.1f;//'height' must be larger than 'radius'.

    [HideInInspector] public Transform m_transform;
    float m_radiusBase;
    float m_heightBase;


    void Awake()
    {
        m_transform = transform;

        Vector3 scale = m_transform.lossyScale;
        var min = (scale.x < scale.y) ? scale.x : scale.y;
        min = (min < scale.z) ? min : scale.z;

        radius *= min;
        m_radiusBase = radius;

        m_heightBase = height;
    }

    public void SetScale(float scale)
    {
        radius = m_radiusBase * scale;
        height = m_heightBase * scale;
    }

#if UNITY_EDITOR
    private void OnDrawGizmos()
    {
        UnityEditor.Handles.CapsuleHandleCap(0, transform.position, Quaternion.identity, (radius + (height / 2.0f)) * transform.lossyScale.x * 2.0f, UnityEngine.EventType.Repaint);
    }
#endif
}
