// Runs the action registered for an event in the current state; an event with no action there is ignored.
using System;

public class StateMachine
{
	private Action[,] _handlers;

	public int state;

	public StateMachine(int nrOfStates, int nrOfEvents)
	{
		_handlers = new Action[nrOfEvents, nrOfStates];
	}

	public void AddEventHandler(int eventType, int state, Action action)
	{
		_handlers[eventType, state] = action;
	}

	public void HandleEvent(int eventType)
	{
		Action action = _handlers[eventType, state];
		if (action != null)
		{
			action();
		}
	}
}
