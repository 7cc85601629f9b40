using UnityEngine;


public class PhysicsBoneCollider : MonoBehaviour
{
    public float radius = 0.5f;

    float m_radiusBase;
    float m_scale = 1.0f;

    [HideInInspector]
    public Transform m_transform;


    void Awake()
    {
        m_transform = transform;

        m_radiusBase = radius;
    }

    public void SetRadius(float val)
    {
        m_radiusBase = val;
        radius = m_radiusBase * m_scale;
    }

    public void SetScale(float scale)
    {
        m_scale = scale;
        radius = m_radiusBase * m_scale;
    }

#if UNITY_EDITOR
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, radius * transform.lossyScale.x);
    }
#endif
}
