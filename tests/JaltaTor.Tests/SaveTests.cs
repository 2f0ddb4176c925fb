/*
 * Tests that drive the player's save through the simulated engine, where Engine.Reset starts a new
 * run whose managers are made on first access to a Singleton instance, and Engine.Step ends a
 * frame, which is when changed save data is written to disk. Each save test first points
 * Application.persistentDataPath at a new temporary folder, and the tests rely on that path
 * outliving Engine.Reset so the next run reads the same file. The flow lookups in
 * GameStateDatabase and FlowParameters are checked on objects built in the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaltaTor.Data;
using Renrebex.Sdk;
using UnityEngine;
using Xunit;

namespace JaltaTor.Tests
{
	// The player's save through DataManager and SaveController as the game makes them, and
	// the flow's lookups of scenes and gates.
	public class SaveTests
	{
		/// <summary>
		/// A new GUID in each folder name keeps tests from reading each other's saves; only the
		/// expected file path is returned, and nothing is created on disk here.
		/// </summary>
		static string NewSaveFolder()
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-save-" + Guid.NewGuid().ToString("N"));
			return Path.Combine(Application.persistentDataPath, "save", "jaltator.data");
		}

		[Fact]
		public void SaveIsCreatedOnFirstStartAndReadBackOnTheNext()
		{
			Engine.Reset();
			string file = NewSaveFolder();
			// Touching the instance makes the DataManager, which finds no file and starts from
			// fresh data.
			PlayerData player = Singleton<DataManager>.Instance.PlayerData;
			Assert.False(File.Exists(file));
			// The first start writes the fresh save at the end of the frame.
			Engine.Step();
			Assert.True(File.Exists(file));
			// Fresh data selects "tom".
			Assert.Equal("tom", player.GetSelectedCharacted());

			// Earning 120 and spending 20 leaves the 100 coins checked after the reload.
			player.EarnCurrency(PlayerData.COINS_ID, 120);
			player.SpendCurrency(PlayerData.COINS_ID, 20);
			player.SelectCharacter("ada");
			player.SetCurrentMenuTutoStep(3);
			player.AddInstantRewardBox(new RewardBox());
			DateTime opens = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Local);
			player.AddDelayedRewardBox(new DelayedRewardBox { potentialSpetialCurrencies = new List<string> { "jungle_currency" }, oppenTimeDate = opens, isNew = false });
			// One FreeChest watch is recorded, so the reloaded count is 1.
			player.NewRewadVideWatch(ERewardVideoType.FreeChest, 2f);
			Engine.Step();

			// The next run: every object is gone and the managers are made anew from the file.
			Engine.Reset();
			PlayerData next = Singleton<DataManager>.Instance.PlayerData;
			// A different object proves the values below came back from the file and not from
			// memory.
			Assert.NotSame(player, next);
			Assert.Equal(100, next.GetCoins());
			Assert.Equal("ada", next.GetSelectedCharacted());
			Assert.Equal(3, next.GetCurrentMenuTutoStep());
			Assert.Equal(1, next.GetRemainingInstantRewardBox());
			DelayedRewardBox box = next.GetDelayedRewardBox(0);
			Assert.Equal(opens, box.oppenTimeDate);
			Assert.Equal(new List<string> { "jungle_currency" }, box.potentialSpetialCurrencies);
			Assert.False(box.isNew);
			Assert.Equal(1, next.GetNuberOfVideoWached(ERewardVideoType.FreeChest));
			// Selecting "ada" did not lock the starting character.
			Assert.True(next.IsCharacterUnlocked("tom"));
		}

		[Fact]
		public void SaveOfAnotherVersionOrUnreadableStartsOver()
		{
			Engine.Reset();
			string file = NewSaveFolder();
			// A save stamped with version 8, while fresh data carries version 9.
			SaveData old = new SaveData(8);
			old.CharacterSelected = "zed";
			FileExt.Save(Path.GetDirectoryName(file), Path.GetFileName(file), old);
			// The file itself reads back fine, so the fallback below comes from the version alone.
			Assert.Equal("zed", FileExt.Load<SaveData>(Path.GetDirectoryName(file), Path.GetFileName(file)).CharacterSelected);

			// The DataManager ignores "zed" and starts from the default character.
			Assert.Equal("tom", Singleton<DataManager>.Instance.PlayerData.GetSelectedCharacted());

			Engine.Reset();
			// The folder survived the reset, so this overwrites the file the next DataManager will
			// read.
			File.WriteAllText(file, "not a save");
			PlayerData player = Singleton<DataManager>.Instance.PlayerData;
			Assert.Equal("tom", player.GetSelectedCharacted());
			Assert.Equal(0, player.GetCoins());
			// The fresh data replaces the broken file.
			Engine.Step();
			// The rewrite uses the fresh data's version, 9.
			Assert.Equal(9, FileExt.Load<SaveData>(Path.GetDirectoryName(file), Path.GetFileName(file)).SaveVersion);
		}

		[Fact]
		public void SyncedCopyIsMergedByTheHigherValuesAndSaved()
		{
			Engine.Reset();
			NewSaveFolder();
			PlayerData player = Singleton<DataManager>.Instance.PlayerData;
			// Locally earned 100 and spent 40, so 60 coins before the merge.
			player.EarnCurrency(PlayerData.COINS_ID, 100);
			player.SpendCurrency(PlayerData.COINS_ID, 40);

			// The SDK as the boot starts it; the copy another device saved, as its native side delivers
			// it: a region this save lacks, a character, and coins earned 80 and spent 60.
			_ = Singleton<JALNERIA>.Instance;
			// This is the callback the native side calls with the synced copy as JSON; the Step
			// after it writes the merged save.
			UnityEngine.Object.FindObjectOfType<EditorApplicationPlugin>()._OnUserStateSynced(@"{ ""sV"": 9, ""cU"": [ ""tom"", ""ada"" ],
				""rD"": [ { ""id"": ""desert"", ""hL"": [ 2 ], ""cU"": 1, ""bW"": 5, ""bS"": 6, ""lS"": 2 } ],
				""cVs"": { ""coins"": { ""id"": ""coins"", ""b"": 20, ""cC"": 80, ""cD"": 60 } } }");
			Engine.Step();

			Engine.Reset();
			PlayerData next = Singleton<DataManager>.Instance.PlayerData;
			Assert.True(next.IsCharacterUnlocked("ada"));
			// Level 2 and one cage match the desert entry's "hL" and "cU" values.
			Assert.Equal(2, next.GetHousesLevelInRegion("desert", 0));
			Assert.Equal(1, next.GetNbCagesUnlockedInRegion("desert"));
			// Earned 100 and spent 60 are kept.
			Assert.Equal(40, next.GetCoins());
		}

		[Fact]
		public void SecondSingletonDestroysItselfAndTheFirstStays()
		{
			Engine.Reset();
			CoroutineManager coroutines = Singleton<CoroutineManager>.Instance;
			// A second component of the same singleton type, added on a new GameObject.
			CoroutineManager second = new GameObject("second").AddComponent<CoroutineManager>();
			Engine.Step();
			// Unity's overloaded == reports a destroyed object as null, even though the C#
			// reference still exists.
			Assert.True(second == null);
			Assert.Same(coroutines, Singleton<CoroutineManager>.Instance);
		}

		/// <summary>
		/// Entries are added in the given order and duplicates are kept, so ambiguous states can be
		/// built.
		/// </summary>
		static GameStateDatabase Database(params (StateMachineState state, GameScene scene)[] entries)
		{
			GameStateDatabase database = ScriptableObject.CreateInstance<GameStateDatabase>();
			database.stateScene = new List<DataStateScene>();
			foreach (var entry in entries)
			{
				database.stateScene.Add(new DataStateScene { stateMachineState = entry.state, gameScene = entry.scene });
			}
			return database;
		}

		[Fact]
		public void SceneForStateNeedsExactlyOneMatch()
		{
			Engine.Reset();
			GameStateDatabase database = Database((StateMachineState.MENU_MAINMENU, GameScene.MENU), (StateMachineState.BATTLE_STARTUP, GameScene.BATTLE),
				(StateMachineState.BATTLE_PLAYERTURN, GameScene.BATTLE), (StateMachineState.BATTLE_PLAYERTURN, GameScene.BOSSBATTLE));

			Assert.Equal(GameScene.BATTLE, database.GetSceneForState(StateMachineState.BATTLE_STARTUP, out GameError error));
			Assert.Equal(GameError.NONE, error);
			Assert.Equal(GameScene.NONE, database.GetSceneForState(StateMachineState.MENU_SHOP, out error));
			Assert.Equal(GameError.ERROR_NOTFOUND, error);
			// A state mapped to two scenes yields no scene and a distinct error, not the first
			// match.
			Assert.Equal(GameScene.NONE, database.GetSceneForState(StateMachineState.BATTLE_PLAYERTURN, out error));
			Assert.Equal(GameError.ERROR_FOUNDINMULTIPLESCENES, error);
		}

		[Fact]
		public void FlowGatesTakeTheFirstMatchingState()
		{
			Engine.Reset();
			FlowParameters flow = new FlowParameters();
			flow.AllGates.Add(new Gate { Id = StateMachineState.MENU_MAINMENU, GateString = "Menu", IsDefault = true });
			flow.AllGates.Add(new Gate { Id = StateMachineState.MENU_SHOP, GateString = "Shop" });
			// A second MENU_MAINMENU gate; the lookups below ignore it because the earlier one
			// matches first.
			flow.AllGates.Add(new Gate { Id = StateMachineState.MENU_MAINMENU, GateString = "Menu2", IsDefault = false });

			Assert.Equal("Menu", flow.GetGate(StateMachineState.MENU_MAINMENU));
			Assert.True(flow.IsDefaultState(StateMachineState.MENU_MAINMENU));
			Assert.Equal("Shop", flow.GetGate(StateMachineState.MENU_SHOP));
			Assert.False(flow.IsDefaultState(StateMachineState.MENU_SHOP));
			// A state no gate names has no gate and is not a default one.
			Assert.Equal(string.Empty, flow.GetGate(StateMachineState.BATTLE_STARTUP));
			Assert.False(flow.IsDefaultState(StateMachineState.BATTLE_STARTUP));
		}
	}
}
