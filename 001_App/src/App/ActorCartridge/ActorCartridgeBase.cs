/*
 * Shared base for actor cartridges, holding the serialized Actor they work on; only code in this
 * assembly can reassign it.
 */
namespace App.ActorCartridge
{
    public abstract class ActorCartridgeBase<T> : Rensaren.GameFrame.LauncherCartridgeBase<ActorCartridgeBase<T>> where T : Rensaren.GameFrame.ILauncherCartridge
    {
        [UnityEngine.SerializeField] private Actor m_actor;
        public Actor actor
        {
            get
            {
                return m_actor;
            }
            internal set
            {
                m_actor = value;
            }
        }
    }
}
