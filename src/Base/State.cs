/*
 * Base state with a fixed integer Id and overridable Enter, Exit and OnIdle hooks.
 */
namespace Base
{
	public class State
	{
		protected int _id;
		
		public State(int id)
		{
			_id = id;
		}
		
		public virtual int Id { get { return _id; } }

		public virtual void Enter(){}
		
		public virtual void Exit(){}
		
		public virtual void OnIdle(){}
	}
}
