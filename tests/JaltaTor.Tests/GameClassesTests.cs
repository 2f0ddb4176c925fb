/*
 * Tests single game classes outside a menu: a panel's Close, a button refused for a moment, the
 * trajectory maths, and localization over the data in JaltaTor/StreamingAssets. The trajectory
 * test is plain maths and needs no engine; the others reset it first.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using JaltaTor;
using TMPro;
using UnityEngine;
using Xunit;

namespace JaltaTor.Tests
{
	// The game's base panel, button, trajectory maths and localization, as the game uses them.
	public class GameClassesTests
	{
		/// <summary>
		/// CallerFilePath gives this source file's path, from which the data folder is found
		/// relative to the test project.
		/// </summary>
		static string ThisFile([CallerFilePath] string path = null) => path;

		/// <summary>
		/// The CanvasGroup goes on before the panel component, as the menu tests' prefab helper
		/// also does for every UIPanel.
		/// </summary>
		static T NewPanel<T>() where T : UIPanel
		{
			var go = new GameObject(typeof(T).Name);
			go.AddComponent<CanvasGroup>();
			return go.AddComponent<T>();
		}

		[Fact]
		public void CloseRaisesTheBackActionOfTheMenu()
		{
			Engine.Reset();
			int previous = 0;
			Singleton<UIMenuManager>.Instance.OnPreviousButton += () => previous++;
			var panel = NewPanel<UIPowerup>();
			panel.Close();
			Assert.Equal(1, previous);
		}

		[Fact]
		public void RefusedPressBlocksTheButtonForAMoment()
		{
			Engine.Reset();
			var behavior = new GameObject("Buy").AddComponent<ButtonBehavior>();
			var button = behavior.GetComponent<UnityEngine.UI.Button>();
			button.targetGraphic = behavior.gameObject.AddComponent<UnityEngine.UI.Image>();

			// Setting Valid to false greys and disables the button at once.
			behavior.Valid = false;
			Assert.False(button.interactable);
			Assert.Equal(ButtonBehavior.DisableColor, button.targetGraphic.color);
			// A tenth of a second past invalidTime it is pressable again, with its normal colour
			// back.
			Engine.RunSeconds(behavior.invalidTime + 0.1f);
			Assert.True(button.interactable);
			Assert.Equal(button.colors.normalColor, button.targetGraphic.color);
		}

		[Fact]
		public void ArcOutOfReachHasNoSolutionAndAFlightPointsDownPastItsTop()
		{
			// As FlyingCoinsGenerator sets them up: shot power 10, speed multiplier 1.5.
			float power = 15f;
			// With power 15 this is 225 / 20 = 11.25, the gravity at which a shot straight up at
			// speed 15 peaks at height 10.
			float gravity = power * power / (2 * 10f);

			// Out of reach: no solution, and the callers keep an angle of 0.
			Assert.Equal(0, TrajectoryComputer.solve_ballistic_arc(new Vector3(-8f, 1f, 0f), power, new Vector3(200f, 0f, 0f), gravity, out Vector3 low, out Vector3 high));
			var parameters = new TrajectoryComputer.TrajectoryParameters(1f, gravity, new Vector2(1f, 1f), power);
			// Time at which the vertical speed reaches zero, vy / g: the direction points up
			// before it and down after it.
			float top = parameters.StartVelocity.y / gravity;
			Assert.True(TrajectoryComputer.CalculateDirection(parameters, top * 0.5f).y > 0f);
			Assert.True(TrajectoryComputer.CalculateDirection(parameters, top * 1.5f).y < 0f);
		}

		[Fact]
		public void LocalizationSwitchesLanguage()
		{
			Engine.Reset();
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "JaltaTor", "StreamingAssets");

			var go = new GameObject("Title");
			go.AddComponent<TextMeshProUGUI>();
			var localized = go.AddComponent<TextLocalizedBehaviour>();
			localized.Key = "HUB_SHOP_GET_MORE_GOLD";

			// Localization.Instance is shared, so the first language is kept and restored at the
			// end.
			string firstLanguage = Localization.Instance.CurrentLanguage;
			int changes = 0;
			Action counter = () => changes++;
			Localization.Instance.OnLocalizationChanged += counter;
			// Cycles through the data's languages until English; the loop relies on the data
			// holding English.
			while (Localization.Instance.CurrentLanguage != "English")
			{
				Localization.Instance.SetNextLanguage();
			}
			Assert.Equal("Get more gold", localized.text.text);

			// In the data's order, Chinese follows English.
			Localization.Instance.SetNextLanguage();
			Assert.Equal("Chinese", Localization.Instance.CurrentLanguage);
			Assert.Equal("获取更多金币", localized.text.text);
			Assert.True(changes > 0);
			// A key the file does not hold shows as itself.
			Assert.Equal("NO_SUCH_KEY", Localization.Instance.GetTranslationText("NO_SUCH_KEY"));

			while (Localization.Instance.CurrentLanguage != firstLanguage)
			{
				Localization.Instance.SetNextLanguage();
			}
			Localization.Instance.OnLocalizationChanged -= counter;
			go.SetActive(false);
		}
	}
}
