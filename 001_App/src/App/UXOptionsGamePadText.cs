/*
 * Renders an options-screen line that pairs a gamepad function's localized label with the key
 * sprites of a configured gamepad input. OnCreate fetches both data tables and, when the platform
 * places the left analog stick above the D-pad, remaps the serialized input ID. After that, each
 * change of FunctionID calls ReflectContent, which reads both table rows, builds the label and
 * zero to two key sprite strings, and hands them to the base class's text setters. FunctionID must
 * be assigned after OnCreate, because ReflectContent reads the tables loaded there.
 */
using Rensaren.GameFrame;

using UnityEngine; // Debug

namespace App
{
    public sealed class UXOptionsGamePadText : UXFormattedText
    {
        /// <summary>
        /// Set in the inspector and read-only in code, except that OnCreate may replace it with a
        /// remapped ID.
        /// </summary>
        [SerializeField]
        App.DataTableGamePadInput.ID     m_inputID     = App.DataTableGamePadInput   .ID.NONE;
        
        private App.DataTableGamePadInput   m_inputTable    = null;
        
        /// <summary>
        /// Starts at NONE, so nothing is rendered until a caller assigns a function.
        /// </summary>
        private App.DataTableGamePadFunction.ID   m_functionID = App.DataTableGamePadFunction.ID.NONE;
        
        private App.DataTableGamePadFunction m_functionTable = null;

        /// <summary>
        /// Sizes passed to InlineSizeString only when the platform's enhanced text legibility
        /// option is on; key sprite text gets both sizes, label text only the text size.
        /// </summary>
        private const int  c_nEnhancedLegibilityKeySize = 20;
        private const int  c_nEnhancedLegibilityTextSize = 24;
        private const bool c_bShowInMissionBindings = false;
        /// <summary>
        /// Passed as the third argument to every GenerateKeySpriteContentText call in
        /// ReflectContent.
        /// </summary>
        private const bool c_bIgnoreOKCancelCorrection = true;

        public            App.DataTableGamePadInput.ID       InputID
        {
            get { return m_inputID; }
        }

        private string    EnhanceTextContentLegibility( string _sTextContent )
        {
            _sTextContent = InlineSizeString(_sTextContent, c_nEnhancedLegibilityTextSize, true);
            return _sTextContent;
        }

        private string    EnhanceKeyContentLegibility( string _sKeyContent )
        {
            _sKeyContent = InlineSizeString(_sKeyContent, c_nEnhancedLegibilityKeySize, true);
            _sKeyContent = InlineSizeString(_sKeyContent, c_nEnhancedLegibilityTextSize, false);
            return _sKeyContent;
        }

        public            App.DataTableGamePadFunction.ID  FunctionID
        {
            get { return m_functionID;  }
            set
            {
                // An equal value returns early, so repeated assignments don't rebuild the text.
                if( value == m_functionID )
                    return;
                m_functionID = value;
                ReflectContent();
            }
        }

        private           void                 ReflectContent()
        {
            // Either ID still at NONE means there is nothing to show, and the current text is
            // kept.
            if( App.DataTableGamePadInput.ID.NONE == InputID )
                return;
            if( App.DataTableGamePadFunction.ID.NONE == FunctionID )
                return;
            
            KeySpriteController keySpriteController = CartridgeBase<Core.PersistentUIControllerGF>.Instance.KeySpriteController;
            int? activeInputUITypePrevious = null;
            // When the controller isn't in gamepad mode, the input UI type is forced to 0 while
            // sprites are generated. The previous type is restored after the switch, including the
            // error branch, so other UI keeps its setting.
            if( ! keySpriteController.IsActiveInputUITypeGamePad )
            {
                activeInputUITypePrevious = keySpriteController.ActiveInputUIType;
                keySpriteController.ActiveInputUIType = 0;
            }
            App.DataTableGamePadInput. DataPack dataPackInputType     =   m_inputTable.Data(InputID);
            App.DataTableGamePadFunction.DataPack dataPackFunctionType = m_functionTable.Data(FunctionID);
            bool bEnhancedTextLegibilityEnabled = CartridgeBase<Core.PlatformSpecificGF>.Instance.GenericManager.EnhanceTextLegibility;
            string sText = ((App.DataTableText.ID)dataPackFunctionType.textID).GetLocalizedText();
            if( bEnhancedTextLegibilityEnabled )
                sText = EnhanceTextContentLegibility( sText );
            // The input row decides how many key placeholders the label gets: 0 sets the plain
            // label, and 1 or 2 pass that many sprite strings to SetTextFormatted in
            // GetContentDefaultKeyType index order. Any other count only logs an error and leaves
            // the text unchanged.
            int nContentKeyCount = dataPackInputType.CalcContentKeyCount();
            switch( nContentKeyCount )
            {
                case 0: SetTextBasic( sText ); break;
                case 1:
                    {
                        string sKey;
                        sKey = keySpriteController.GenerateKeySpriteContentText( dataPackInputType.GetContentDefaultKeyType(0), false, c_bIgnoreOKCancelCorrection );
                        if( bEnhancedTextLegibilityEnabled )
                            sKey = EnhanceKeyContentLegibility( sKey );
                        this.SetTextFormatted<string>
                        (
                            sText    ,
                            sKey    );
                    }
                    break;
                case 2:
                    {
                        string sKeyOne;
                        string sKeyTwo;
                        sKeyOne = keySpriteController.GenerateKeySpriteContentText( dataPackInputType.GetContentDefaultKeyType(0), false, c_bIgnoreOKCancelCorrection );
                        sKeyTwo = keySpriteController.GenerateKeySpriteContentText( dataPackInputType.GetContentDefaultKeyType(1), false, c_bIgnoreOKCancelCorrection );
                        if( bEnhancedTextLegibilityEnabled )
                        {
                            sKeyOne = EnhanceKeyContentLegibility( sKeyOne );
                            sKeyTwo = EnhanceKeyContentLegibility( sKeyTwo );
                        }
                        this.SetTextFormatted<string, string>
                        (
                            sText    ,
                            sKeyOne,
                            sKeyTwo );
                    }
                    break;
                default:
                    Debug.LogError( string.Format("Unsupported nContentKeyCount: {0}!",nContentKeyCount));
                    break;
            }
            if( activeInputUITypePrevious.HasValue )
                keySpriteController.ActiveInputUIType = activeInputUITypePrevious.Value;
        }

        protected override void     OnCreate()
        {
            base.OnCreate();
            App.Core.DataTable dataTable = Rensaren.GameFrame.CartridgeBase<Core.DataTable>.Instance;
            m_inputTable    = dataTable.GetTable<App.DataTableGamePadInput>();
            m_functionTable = dataTable.GetTable<App.DataTableGamePadFunction>();
            // Rotates five directional inputs: PadUp becomes LeftAnalog, PadRight becomes PadDown,
            // PadDown becomes PadLeft, PadLeft becomes PadUp, and LeftAnalog becomes PadRight. For
            // example, an item set to PadRight shows PadDown's keys. Any other ID leaves the NONE
            // sentinel, so the original is kept.
            if (CartridgeBase<Core.PlatformSpecificGF>.Instance.GenericManager.IsLeftAnalogAboveDPad)
            {
                App.DataTableGamePadInput.ID correctedInputsFromSwappingDpadWithLeftAnalog = App.DataTableGamePadInput.ID.NONE;
                switch (m_inputID)
                {
                    case App.DataTableGamePadInput.ID.PadUp: correctedInputsFromSwappingDpadWithLeftAnalog = App.DataTableGamePadInput.ID.LeftAnalog; break;
                    case App.DataTableGamePadInput.ID.PadRight: correctedInputsFromSwappingDpadWithLeftAnalog = App.DataTableGamePadInput.ID.PadDown; break;
                    case App.DataTableGamePadInput.ID.PadDown: correctedInputsFromSwappingDpadWithLeftAnalog = App.DataTableGamePadInput.ID.PadLeft; break;
                    case App.DataTableGamePadInput.ID.PadLeft: correctedInputsFromSwappingDpadWithLeftAnalog = App.DataTableGamePadInput.ID.PadUp; break;
                    case App.DataTableGamePadInput.ID.LeftAnalog: correctedInputsFromSwappingDpadWithLeftAnalog = App.DataTableGamePadInput.ID.PadRight; break;
                }
                if (App.DataTableGamePadInput.ID.NONE != correctedInputsFromSwappingDpadWithLeftAnalog)
                    m_inputID = correctedInputsFromSwappingDpadWithLeftAnalog;
            }
        }
        protected override void DoDispose()
        {
            // Releases the table references taken in OnCreate before the base class disposes.
            m_functionTable = null;
            m_inputTable    = null;
            base.DoDispose();
        }
    }
}
