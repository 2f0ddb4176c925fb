using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace JaltaTor.Tests
{
	// The boot from the first scene the start opens, over the data files in JaltaTor/StreamingAssets.
	public class BootTests
	{
		static string ThisFile([CallerFilePath] string path = null) => path;
		static readonly string GameData = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "JaltaTor", "StreamingAssets");

		readonly List<string> scenes = new List<string>();
		readonly List<string> errors = new List<string>();
		readonly List<string> splash = new List<string>();

		void Boot(string dataFolder)
		{
			Application.streamingAssetsPath = dataFolder;
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-boot-" + Guid.NewGuid().ToString("N"));
			Action<Scene, LoadSceneMode> loaded = (scene, mode) => scenes.Add(scene.name);
			Application.LogCallback logged = (message, stack, type) =>
			{
				if (type == LogType.Error) errors.Add(message);
				if (message.StartsWith("EditorSplashScreenPlugin")) splash.Add(message);
			};
			SceneManager.sceneLoaded += loaded;
			Application.logMessageReceived += logged;
			Scenes.OpenFirstScene();
			Engine.RunSeconds(2f);
			SceneManager.sceneLoaded -= loaded;
			Application.logMessageReceived -= logged;
		}

		[Fact]
		public void BootLoadsTheDataAndEndsInTheMenuScene()
		{
			Engine.Reset();
			Boot(GameData);

			// FSMMenuIntro loaded JungleIntro, whose IntroSequence went on to MENU_MAINMENU.
			Assert.Equal(new[] { "JungleIntro", "Menu" }, scenes);
			// The splash went from 5 to 50 while the data loaded, then was hidden.
			Assert.Equal("EditorSplashScreenPlugin SetProgress, progress=5", splash[0]);
			Assert.Equal(new[] { "EditorSplashScreenPlugin SetProgress, progress=50", "EditorSplashScreenPlugin Hide" }, splash.GetRange(splash.Count - 2, 2));
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save", "jaltator.data")));
			// The persistent managers outlived both single scene loads.
			Assert.True(Singleton<GameManager>.IsInstantiated && Singleton<DataManager>.IsInstantiated && Singleton<JALNERIA>.IsInstantiated);
			Assert.False(Singleton<DataManager>.Instance.PlayerData.FirstTimeIntro());
			Assert.Empty(errors);
		}

		[Fact]
		public void BootFromAnotherStateTakesThePortalToItsScene()
		{
			// A state the route's flow does not hold as default: the route takes Alternate to the portal,
			// which finds no gate for it in this scene and loads the state's own scene.
			Engine.Reset();
			Singleton<GameManager>.Instance.NavigateInternal(StateMachineState.MENU_MAINMENU);
			Boot(GameData);

			Assert.Equal(new[] { "Menu" }, scenes);
		}

		[Fact]
		public void BootWithoutDataSaysWhatIsMissing()
		{
			Engine.Reset();
			Boot(Path.Combine(Path.GetTempPath(), "jaltator-no-data"));

			Assert.Contains("Can't get the asset bundle \"AssetBundle\" from streamingAssets!", errors);
			Assert.Empty(scenes);
		}
	}
}
