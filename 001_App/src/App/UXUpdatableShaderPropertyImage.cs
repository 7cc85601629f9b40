/*
 * Binds serialized float shader-property trackers to the Image's material. OnCreate gives each
 * tracker the material, and the tracker saves the material's original value and applies its local
 * one. Each update pushes any local value that differs. DoDispose disposes each tracker, which
 * restores the saved values, and then clears the array.
 */
using UnityEngine;

namespace App
{
    public class UXUpdatableShaderPropertyImage : UXFormattedImage
    {
        [SerializeField]
        private FloatUpdatableShaderPropertyTracker[] m_propertyArray;

        protected FloatUpdatableShaderPropertyTracker[] PropertyArray
        {
            get
            {
                return m_propertyArray;
            }
        }
        
        protected override System.Action<float> UpdateAction => _update;

        protected virtual void _update(float _fDeltaTime)
        {
            // Runs once per update for every tracker, so changes to LocalValue reach the material
            // within a frame.
            foreach (var iter in m_propertyArray)
            {
                iter.CheckRefresh();
            }
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            foreach (var iter in m_propertyArray)
            {
                iter.Create(Image.material);
            }
        }

        protected override void DoDispose()
        {
            if (null != m_propertyArray)
            {
                for (int i = 0; i < m_propertyArray.Length; ++i)
                {
                    if (null != m_propertyArray[i])
                    {
                        m_propertyArray[i].Dispose();
                        // Disposed before base.DoDispose; each tracker holds its own material
                        // reference for the restore.
                        m_propertyArray[i] = null;
                    }
                }
                m_propertyArray = null;
            }

            base.DoDispose();
        }
    }
}
