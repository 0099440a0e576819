// Stand-in for the Evolv finite state machine (Evolv.EvFiniteStateMachine): states made of begin,
// update and end callbacks, and a machine that runs one of them for its owner.
using Microsoft.Xna.Framework;

namespace Evolv.EvFiniteStateMachine
{
    /// <summary>
    /// An owner of a state machine; StateInitial runs while the machine has no state yet.
    /// </summary>
    public interface IEvFSMObject
    {
        void StateInitial(GameTime a_game_time);
    }

    /// <summary>
    /// A state: the owner's begin, update and end callbacks (the owner itself is not kept).
    /// </summary>
    public class EvStateTemplate<T>
    {
        public delegate void PFNSTATE();
        public delegate void PFNSTATET(GameTime a_game_time);

        private PFNSTATE m_begin;
        private PFNSTATET m_update;
        private PFNSTATE m_end;

        public EvStateTemplate()
        {
        }

        public void Set(T an_owner, PFNSTATE a_begin, PFNSTATET an_update, PFNSTATE an_end)
        {
            m_begin = a_begin;
            m_update = an_update;
            m_end = an_end;
        }

        internal void Begin()
        {
            if (m_begin != null)
            {
                m_begin();
            }
        }

        internal void Update(GameTime a_game_time)
        {
            if (m_update != null)
            {
                m_update(a_game_time);
            }
        }

        internal void End()
        {
            if (m_end != null)
            {
                m_end();
            }
        }
    }

    /// <summary>
    /// A state machine. It starts with no state, in which Update calls the owner's StateInitial;
    /// GoToState ends the current state and begins the new one (again, when it is the same).
    /// </summary>
    public class EvFSMTemplate<T> where T : IEvFSMObject
    {
        private T m_owner;
        private EvStateTemplate<T> m_current;

        public EvFSMTemplate(T an_owner)
        {
            m_owner = an_owner;
        }

        public void GoToState(EvStateTemplate<T> a_state)
        {
            if (m_current != null)
            {
                m_current.End();
            }
            m_current = a_state;
            m_current.Begin();
        }

        public bool IsState(EvStateTemplate<T> a_state)
        {
            return m_current != null && m_current == a_state;
        }

        public void Update(GameTime a_game_time)
        {
            if (m_current == null)
            {
                m_owner.StateInitial(a_game_time);
            }
            else
            {
                m_current.Update(a_game_time);
            }
        }
    }
}
