using UnityEngine;
using Rensaren.Core;
using Rensaren.GameFrame;
namespace Rensaren.GameFrame
{
    public abstract class CartridgeBase<TClass> : ICartridge, IReadyStatus where TClass : class
    {
        /// <summary>
        /// One slot per closed type CartridgeBase&lt;TClass&gt;, shared by every instance, so the
        /// latest SetReady call wins and ResetReady on any instance clears it.
        /// </summary>
        private static TClass m_instance;
        public static TClass Instance { get => m_instance;}
        public static bool isInstancing
        {
            get
            {
                if (m_instance == default(TClass))
                    return false;
                else 
                    return true;
            }
        }
        public bool IsReady()
        { 
            return m_instance != null;
        }

        public void ResetReady()
        {
            m_instance = default(TClass);
        }

        public void SetReady()
        {
            // The as cast gives null when this object is not a TClass, so IsReady then stays
            // false.
            m_instance = this as TClass;
        }
        public abstract void Entry(GameFrame gameFrame);
        public abstract void Remove();
    }
}
