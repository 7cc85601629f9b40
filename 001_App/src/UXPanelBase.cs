/*
 * Holds the input state shared by panels. AllowInput raises its change event and a subclass
 * refresh hook before storing the new value. InputHijacked stores its value and then calls a hook
 * on every assignment, even when the value is unchanged. It also carries a show-parameter struct.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UXPanelBase : UXBehaviour
   {
   #region Allow Input
   CommonEvents.BoolChangedEvent m_allowInputEvent = new CommonEvents.BoolChangedEvent();
   public CommonEvents.BoolChangedEvent AllowInputEvent
      {
      get { return m_allowInputEvent; }
      }

   bool m_bAllowInput = true;
   public virtual bool AllowInput
      {
      // Listeners and RefreshAllowInput run while the getter still returns the old value.
      set
         {
         m_allowInputEvent.Invoke( value );
         RefreshAllowInput( value );
         m_bAllowInput = value;
         }
      get { return m_bAllowInput; }
      }

   virtual protected void RefreshAllowInput( bool _value )
      {

      }
   #endregion Allow Input

   #region Input Hijack
   protected bool m_bInputHijacked = false;
   public bool InputHijacked
      {
      set
         {
         m_bInputHijacked = value;
         OnInputHijackStatusChanged();
         }
      get
         {
         return m_bInputHijacked;
         }
      }

   virtual protected void OnInputHijackStatusChanged()
      {

      }
   #endregion

   #region Back
   virtual protected bool BlockOnCancelAdditional
      {
      get { return false; }
      }
   #endregion Back

   #region Show Param
   public struct ShowParam
      {
      public int m_nIntParamA;

      /// <summary>
      /// The argument is ignored; the field always starts at 0.
      /// </summary>
      public ShowParam( int _nDummy = 0 )
         {
         m_nIntParamA = 0;
         }
      }
   ShowParam m_showParam = new ShowParam();
   public ShowParam showParam
      {
      get { return m_showParam; }
      set { m_showParam = value; }
      }
   #endregion Show Param
   }
