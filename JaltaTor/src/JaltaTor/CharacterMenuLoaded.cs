/*
 * Holds a character's list index and id, with its CharacterMenu model assigned later through the
 * settable Model property.
 */
using UnityEngine;

namespace JaltaTor
{
	[System.Serializable]
	public class CharacterMenuLoaded
	{
		#region Private Fields

		private int _index;
		private string _id;
		private CharacterMenu _model;
		#endregion

		#region Properties

		public int Index { get { return _index; } }

		public string Id { get { return _id; } }

		public CharacterMenu Model
		{
			get { return _model; }
			set
			{
				_model = value;
			}
		}
		#endregion

		#region Unit Methods

		public CharacterMenuLoaded(int index, string id)
		{
			_index = index;
			_id = id;
		}

		#endregion
	}
}
