/*
 * Editor-created asset that maps each GameScene value to the Unity scene name GameManager loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
	[System.Serializable]
	public class DataScene
	{
		public GameScene sceneRef;
		/// <summary>
		/// The name passed to SceneManager, so it must match a scene in the build.
		/// </summary>
		public string sceneName;
	}

	[CreateAssetMenu(fileName = "GameSceneDatabase", menuName = "Database/GameScenes", order = 1)]
	public class GameSceneDatabase : ScriptableObject
	{
		[SerializeField]
		public List<DataScene> gameScenes;
	}
}
