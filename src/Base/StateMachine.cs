/*
 * Keeps registered states keyed by Id and tracks the current one. ChangeState runs the old state's
 * Exit and then the new state's Enter, and OnIdle forwards ticks to the current state. CurStateId
 * stays 0 and CurState stays null until the first successful change.
 */
using System.Collections.Generic;

namespace Base
{
    public class StateMachine
    {
        public int CurStateId = 0;
        public State CurState = null;
        private IDictionary<int, State> _states = new Dictionary<int, State>();

        public StateMachine()
        {
                
        }

        public void RegisterState(State state)
        {
            // Null states and duplicate Ids are ignored, so the first registration for an Id wins.
            if (state == null || _states.ContainsKey(state.Id)) { return; }

            _states[state.Id] = state;
        }

        public void UnregisterState(int stateId)
        {
            if (_states.ContainsKey(stateId))
            {
                _states.Remove(stateId);
            }
        }

        public void ChangeState(int stateId)
        {
            // Unknown Ids do nothing, and changing to the current Id still runs Exit then Enter on
            // that same state.
            if (_states.ContainsKey(stateId) && _states[stateId]!=null)
            {
                if(CurState!=null)CurState.Exit();
                CurState = _states[stateId];
                CurStateId = stateId;
                if(CurState!=null)CurState.Enter();
            }
        }

        public State GetState(int stateId)
        {
	        if (_states.ContainsKey(stateId))
	        {
                return _states[stateId];
            }
	        else
	        {
		        return null;
	        } 
        }
        
        public virtual void OnIdle()
        {
            if (CurState != null)
            {
                CurState.OnIdle();
            }
        }
    }
}
