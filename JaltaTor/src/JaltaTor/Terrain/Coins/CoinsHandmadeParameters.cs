/*
 * Holds a serialized list of coin patterns in an asset made from the editor's create menu, and
 * exposes that list read-only through CoinsPatterns.
 */
using System.Collections.Generic;
using UnityEngine;

// MADE FOR EDITOR
#pragma warning disable 0649

namespace JaltaTor.Terrain.Coins
{
	[CreateAssetMenu(fileName = "CoinsHandmadeParameters", menuName = "Data/Terrain/Coins/CoinsHandmadeParameters", order = 0)]
	public class CoinsHandmadeParameters : ScriptableObject
	{
		public List<CoinsPattern> CoinsPatterns => _coinsPatterns;

		/// <summary>
		/// Hidden from the default inspector but still serialized; the initializer gives a new
		/// asset an empty list rather than null.
		/// </summary>
		[SerializeField][HideInInspector]
		private List<CoinsPattern> _coinsPatterns = new List<CoinsPattern>();
	}
}
