/*
 * Tracks one shader property by its integer ID. The updatable form also keeps a Material's value
 * for that property in step with a value held locally. The base class only stores the ID, and -1
 * means no ID has been generated yet. The named subclass resolves the ID from a serialized name.
 * UpdatableShaderPropertyTracker<T> needs Create before CheckRefresh, because the shader value is
 * read and written through the Material that Create stores. Dispose then writes back the value the
 * material had at creation. FloatUpdatableShaderPropertyTracker applies this to float properties
 * and a serialized local float.
 */
using System;
using UnityEngine;

using Rensaren.GameFrame;

namespace App
{
    [Serializable]
    public class ShaderPropertyTracker
    {
        /// <summary>
        /// -1 marks an ID that has not been generated yet, and PropertySet compares against it.
        /// </summary>
        private int m_propertyId = -1;
        public int PropertyId
        {
            get
            {
                return m_propertyId;
            }
            set
            {
                m_propertyId = value;
            }
        }

        public void GeneratePropertyId(string _sProperty)
        {
            // Resolves the name through Shader.PropertyToID; the float accessors below pass the
            // resulting ID to the Material.
            PropertyId = Shader.PropertyToID(_sProperty);
        }

        public bool PropertySet => (-1 != m_propertyId);
    }

    [Serializable]
    public class NamedShaderPropertyTracker : ShaderPropertyTracker, IDisposable
    {
        [SerializeField]
        private string m_propertyName = string.Empty;
        public string PropertyName
        {
            get
            {
                return m_propertyName;
            }
            set
            {
                m_propertyName = value;
            }
        }

        public void GeneratePropertyId()
        {
            GeneratePropertyId(m_propertyName);
        }

        public void Dispose()
        {
            DoDispose();
        }

        protected virtual void DoDispose()
        {
            // After this the name is null, so GeneratePropertyId() should not be called again on a
            // disposed tracker.
            m_propertyName = null;
        }
    }

    [Serializable]
    public abstract class UpdatableShaderPropertyTracker<T> : NamedShaderPropertyTracker where T : IComparable
    {
        private Material m_material;
        protected Material Material
        {
            get
            {
                return m_material;
            }
        }

        protected abstract T ShaderValue
        {
            get;
            set;
        }

        public abstract T LocalValue
        {
            get;
            set;
        }

        private T m_backupInitialShaderValue;

        private bool IsPropertyDirty
        {
            get
            {
                // This is an exact Equals comparison, so for floats any difference, such as 0.5
                // against 0.50001, counts as dirty and is written on the next CheckRefresh.
                return !ShaderValue.Equals(LocalValue);
            }
        }

        public void Create(Material _material)
        {
            m_material = _material;
            GeneratePropertyId();

            // The order matters here. The material and ID must be set before ShaderValue is read,
            // and the value read here is the material's original one, which DoDispose restores.
            m_backupInitialShaderValue = ShaderValue;

            OnCreate();

            // Pushes the serialized LocalValue to the material at once if it differs, so the
            // material shows it before the first per-frame refresh.
            CheckRefresh();
        }

        protected virtual void OnCreate()
        {
        }

        public void CheckRefresh()
        {
            if (IsPropertyDirty)
            {
                ShaderValue = LocalValue;
            }
        }

        protected override void DoDispose()
        {
            if (null != m_material)
            {
                // Restoring is skipped when the material no longer has the property by name, and
                // the Material reference is dropped either way.
                if (m_material.HasProperty(PropertyName))
                {
                    ShaderValue = m_backupInitialShaderValue;
                }
                m_material = null;
            }

            base.DoDispose();
        }
    }

    [Serializable]
    public sealed class FloatUpdatableShaderPropertyTracker : UpdatableShaderPropertyTracker<float>
    {
        [SerializeField]
        private float m_floatValue = 0f;

        protected override float ShaderValue
        {
            get
            {
                return Material.GetFloat(PropertyId);
            }

            set
            {
                Material.SetFloat(PropertyId, value);
            }
        }

        public override float LocalValue
        {
            get
            {
                return m_floatValue;
            }

            set
            {
                m_floatValue = value;
            }
        }
    }
}
