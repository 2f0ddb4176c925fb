/*
 * Declares entry points for dispatching a named event with parameters and for receiving network
 * event text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
	public class GameEvent
	{
		public void DispatchEvent (NamedEvent evnt, Dictionary<string, object> parameters)
		{
		}

		public void OnNetEvent (string evntData)
		{
		}
	}
}
