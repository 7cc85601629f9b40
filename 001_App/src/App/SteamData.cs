/*
 * Keeps keyboard and mouse options: a map from keyboard function to the key sprite shown for it,
 * the guide-help display type, and trackball and wheel sensitivities. At runtime the map lives in
 * a working Dictionary. Unity's serialization callbacks copy it into a DictionarySerializer before
 * saving and rebuild it from that serializer after loading. The constructor creates both
 * containers and then applies the defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Rensaren.GameFrame;

namespace App
{
    /// <summary>
    /// Steam連動データ
    /// </summary>
    [System.Serializable]
    public sealed class SteamData : ISerializationCallbackReceiver
    {
        /// <summary>
        /// This is the saved form of the override map, because Unity's serializer does not handle
        /// Dictionary fields directly.
        /// </summary>
        [SerializeField]
        private DictionarySerializer<DataTableKeyboardFunction.ID, DataTableKeySpriteType.ID> m_keyboardInputOverrideDictionarySerializer;
        private Dictionary<DataTableKeyboardFunction.ID, DataTableKeySpriteType.ID> m_workKeyboardInputOverrideDictionary;

        /// <summary>
        /// A function with no entry reads as NONE, the same value returned when the working
        /// dictionary is missing. Only the logged error tells these two cases apart.
        /// </summary>
        public DataTableKeySpriteType.ID GetKeyboardFunctionInputOverride(DataTableKeyboardFunction.ID _eFunctionID)
        {
            if (null == m_workKeyboardInputOverrideDictionary)
            {
                Debug.LogError("m_workKeyboardInputOverrideDictionary is null!");
                return DataTableKeySpriteType.ID.NONE;
            }

            if (false == m_workKeyboardInputOverrideDictionary.ContainsKey(_eFunctionID))
                return DataTableKeySpriteType.ID.NONE;

            return m_workKeyboardInputOverrideDictionary[_eFunctionID];
        }

        /// <summary>
        /// Rejects NONE for either argument, so entries can be added or replaced here but not
        /// removed. Only the reset clears them.
        /// </summary>
        public void SetKeyboardFunctionInputOverride(DataTableKeyboardFunction.ID _eFunctionID, DataTableKeySpriteType.ID _eKeySpriteID)
        {
            if (null == m_workKeyboardInputOverrideDictionary)
            {
                Debug.LogError("m_workKeyboardInputOverrideDictionary is null!");
                return;
            }

            if (DataTableKeyboardFunction.ID.NONE == _eFunctionID)
            {
                Debug.LogError("_eFunctionID is NONE!");
                return;
            }

            if (DataTableKeySpriteType.ID.NONE == _eKeySpriteID)
            {
                Debug.LogError("_eKeySpriteID is NONE!");
                return;
            }

            m_workKeyboardInputOverrideDictionary[_eFunctionID] = _eKeySpriteID;
        }


        [SerializeField]
        private int m_guideKeyHelpKeyboard;
        /// <summary>
        /// Clamped to 0..4, where SwitchController is the last of the five members of
        /// OptionsData.GuideHelpDisplay. The default is XInputController.
        /// </summary>
        public OptionsData.GuideHelpDisplay GuideHelpDisplay
        {
            get { return (OptionsData.GuideHelpDisplay)m_guideKeyHelpKeyboard; }
            set { m_guideKeyHelpKeyboard = Mathf.Clamp((int)value, 0, (int)(OptionsData.GuideHelpDisplay.SwitchController)); }
        }

        /// <summary>
        /// Both mouse sensitivities share the 0..100 range and start at 50. For example, setting
        /// 150 stores 100.
        /// </summary>
        public const float MouseSensitivityMinAbsolute = 0.0f;
        public const float MouseSensitivityMaxAbsolute = 100.0f;
        public const float MouseSensitivityDefaultAbsolute = 50.0f;

        [SerializeField]
        private float m_mouseTrackballSensitivityAbsolute;
        public float MouseTrackballSensitivityAbsolute
        {
            get { return m_mouseTrackballSensitivityAbsolute; }
            set { m_mouseTrackballSensitivityAbsolute = Mathf.Clamp(value, MouseSensitivityMinAbsolute, MouseSensitivityMaxAbsolute); }
        }
        public float MouseTrackballSensitivityNormalized { get { return MathUtils.Normalize(MouseTrackballSensitivityAbsolute, MouseSensitivityMinAbsolute, MouseSensitivityMaxAbsolute); } }

        [SerializeField]
        private float m_mouseWheelSensitivityAbsolute;
        public float MouseWheelSensitivityAbsolute
        {
            get { return m_mouseWheelSensitivityAbsolute; }
            set { m_mouseWheelSensitivityAbsolute = Mathf.Clamp(value, MouseSensitivityMinAbsolute, MouseSensitivityMaxAbsolute); }
        }
        public float MouseWheelSensitivityNormalized { get { return MathUtils.Normalize(MouseWheelSensitivityAbsolute, MouseSensitivityMinAbsolute, MouseSensitivityMaxAbsolute); } }

        #region CONSTRUCT

        /// <summary>デフォルトコンストラクタ.</summary>
        public SteamData()
        {
            m_keyboardInputOverrideDictionarySerializer = new DictionarySerializer<DataTableKeyboardFunction.ID, DataTableKeySpriteType.ID>();
            m_workKeyboardInputOverrideDictionary = new Dictionary<DataTableKeyboardFunction.ID, DataTableKeySpriteType.ID>();

            ResetToDefaultOptionsTop();
        }

        /// <summary>
        /// Clears the overrides in place instead of replacing the dictionary, then writes the other
        /// defaults straight to their fields.
        /// </summary>
        private void ResetToDefaultOptionsTop()
        {
            if (null != m_workKeyboardInputOverrideDictionary)
            {
                m_workKeyboardInputOverrideDictionary.Clear();
            }

            m_guideKeyHelpKeyboard = (int)(OptionsData.DefaultGuideHelpDisplay);
            m_mouseTrackballSensitivityAbsolute = MouseSensitivityDefaultAbsolute;
            m_mouseWheelSensitivityAbsolute = MouseSensitivityDefaultAbsolute;
        }

        public void RequestResetToDefaultOptionsTop()
        {
            ResetToDefaultOptionsTop();
        }

        /// <summary>
        /// Copies the working dictionary into the serializer so that the saved data holds the
        /// current overrides.
        /// </summary>
        public void OnBeforeSerialize()
        {
            if (null != m_keyboardInputOverrideDictionarySerializer)
            {
                m_keyboardInputOverrideDictionarySerializer.Serialize(m_workKeyboardInputOverrideDictionary);
            }
        }

        /// <summary>
        /// Replaces the working dictionary with the one rebuilt from the serializer. When the
        /// serializer field is null, an empty map is used instead, so Get and Set do not take their
        /// null branch.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (null != m_keyboardInputOverrideDictionarySerializer)
            {
                m_workKeyboardInputOverrideDictionary = m_keyboardInputOverrideDictionarySerializer.Deserialize();
            }
            else
            {
                m_workKeyboardInputOverrideDictionary = new Dictionary<DataTableKeyboardFunction.ID, DataTableKeySpriteType.ID>();
            }
        }

        #endregion
    }
}
