/*
 * Editor-created asset that pairs state-machine states with the GameScene hosting them.
 * GameManager asks it which scene to load for a state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
	[System.Serializable]
	public class DataStateScene
	{
		public GameScene gameScene;
		public StateMachineState stateMachineState;
	}
	

	[CreateAssetMenu(fileName = "GameStateDatabase", menuName = "Database/GameState", order = 1)]
	public class GameStateDatabase : ScriptableObject
	{
		[SerializeField]
		public List<DataStateScene> stateScene;

		/// <summary>
		/// Scans the whole list. Two entries for a state give NONE with
		/// ERROR_FOUNDINMULTIPLESCENES, none gives NONE with ERROR_NOTFOUND, and exactly one gives
		/// its scene with GameError.NONE.
		/// </summary>
		public GameScene GetSceneForState(StateMachineState state, out GameError error) {
			List<DataStateScene> res = stateScene.FindAll(x => x.stateMachineState == state);
			if (res.Count > 1) {
				error = GameError.ERROR_FOUNDINMULTIPLESCENES;
				return GameScene.NONE;
			}
			if (res.Count == 0) {
				error = GameError.ERROR_NOTFOUND;
				return GameScene.NONE;
			}
			error = GameError.NONE;
			return res[0].gameScene;
		}

	}



}
