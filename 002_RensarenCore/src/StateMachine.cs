/*
 * Tracks an integer state with deferred switching. Request only records the next state, and the
 * next Update applies it and resets stateTime to zero without adding that frame's delta. The empty
 * state passed to the constructor means no pending request, so requesting it cancels a pending
 * switch.
 */
namespace Rensaren.Core
{

    public class StateMachine
    {
        public int activeState { get; private set; }
        public float stateTime { get; private set; }
        /// <summary>
        /// Stays true after a switch until an Update adds nonzero time: Request(2) then Update(0.1)
        /// leaves 0, and another Update(0.1) gives 0.1.
        /// </summary>
        public bool isFirstTime { get { return stateTime == 0; } }

        int emptyState { get; set; }
        int requestState { get; set; }

        public StateMachine(int _emptyState)
        {
            emptyState = _emptyState;
            ReInitialize();
        }

        public void ReInitialize()
        {
            activeState = emptyState;
            requestState = emptyState;
            stateTime = 0;
        }

        public void Update(float deltaTime)
        {
            if (requestState != emptyState)
            {
                stateTime = 0;
                activeState = requestState;
                requestState = emptyState;
                return;
            }
            stateTime += deltaTime;
        }

        public void Request(int _requestState)
        {
            requestState = _requestState;
        }

    }

    public class StateMachineDemo : StateMachine
    {
        public enum State
        {
            None,
            First,
            Second,
            Third,
            Fourth,
            Fifth,
            Sixth,
            Seventh,
            Eighth,
            Ninth,
            Tenth,
        }

        public StateMachineDemo() : base((int)State.None) { }
    }
}
