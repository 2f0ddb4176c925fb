using System;

namespace Renrebex.Sdk
{
	/// <summary>
	/// Base of the game's saved state that the native side keeps in sync; it is sent and received
	/// as JSON of the subclass's serialized fields.
	/// </summary>
	[Serializable]
	public class UserState
	{
	}
}
