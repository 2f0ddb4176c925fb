using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using JaltaTor;
using TMPro;
using UnityEngine;
using Xunit;

namespace JaltaTor.Tests
{
	// The game's base panel, pools, trajectory maths and localization, as the game uses them.
	public class GameClassesTests
	{
		static bool IsShown(UIPanel panel) => (bool)typeof(UIPanel).GetField("_isShown", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);

		static string ThisFile([CallerFilePath] string path = null) => path;

		static T NewPanel<T>() where T : UIPanel
		{
			var go = new GameObject(typeof(T).Name);
			go.AddComponent<CanvasGroup>();
			return go.AddComponent<T>();
		}

		[Fact]
		public void PanelFadesInOnShowAndOutOnHide()
		{
			Engine.Reset();
			var panel = NewPanel<UIPowerup>();
			Assert.Equal(0f, panel.CanvasGroup.alpha);
			Assert.False(IsShown(panel));

			panel.Show();
			Assert.True(IsShown(panel));
			Engine.RunSeconds(panel.FadeTime / 2);
			Assert.InRange(panel.CanvasGroup.alpha, 0.2f, 0.8f);
			Engine.RunSeconds(panel.FadeTime);
			Assert.Equal(1f, panel.CanvasGroup.alpha);
			Assert.True(panel.CanvasGroup.interactable);

			panel.Hide();
			Assert.False(IsShown(panel));
			Assert.False(panel.CanvasGroup.interactable);
			Assert.True(panel.gameObject.activeSelf);
			Engine.RunSeconds(panel.FadeTime + 0.1f);
			Assert.Equal(0f, panel.CanvasGroup.alpha);
			// A hidden panel is turned off once its fade is over.
			Assert.False(panel.gameObject.activeSelf);

			// Showing again turns it back on and fades in anew.
			panel.Show();
			Assert.True(panel.gameObject.activeSelf);
			Engine.RunSeconds(panel.FadeTime + 0.1f);
			Assert.Equal(1f, panel.CanvasGroup.alpha);
		}

		[Fact]
		public void ShowDuringHideKeepsThePanelOn()
		{
			Engine.Reset();
			var panel = NewPanel<UIPowerup>();
			panel.Show();
			Engine.RunSeconds(panel.FadeTime + 0.1f);
			panel.Hide();
			Engine.RunSeconds(panel.FadeTime / 2);
			panel.Show();
			Engine.RunSeconds(panel.FadeTime + 0.1f);
			Assert.True(panel.gameObject.activeSelf);
			Assert.Equal(1f, panel.CanvasGroup.alpha);
			Assert.True(IsShown(panel));
		}

		[Fact]
		public void PanelWithoutTweenSwitchesAtOnce()
		{
			Engine.Reset();
			var panel = NewPanel<UISwingAimingLine>();
			panel.Show();
			Assert.Equal(1f, panel.CanvasGroup.alpha);
			panel.Hide();
			Assert.Equal(0f, panel.CanvasGroup.alpha);
			Assert.False(panel.gameObject.activeSelf);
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

			behavior.Valid = false;
			Assert.False(button.interactable);
			Assert.Equal(ButtonBehavior.DisableColor, button.targetGraphic.color);
			Engine.RunSeconds(behavior.invalidTime + 0.1f);
			Assert.True(button.interactable);
			Assert.Equal(button.colors.normalColor, button.targetGraphic.color);

			// A tutorial lock stays until it is lifted.
			behavior.SetInteractable(false);
			Engine.RunSeconds(behavior.invalidTime + 0.1f);
			Assert.False(button.interactable);
		}

		[Fact]
		public void ShotMessageFadesOutAndComesBackFull()
		{
			Engine.Reset();
			var message = new GameObject("Great").AddComponent<ShootAccuracyText>();
			var group = message.GetComponent<CanvasGroup>();
			message.FadeOut();
			Engine.RunSeconds(message.fadeTime + 0.1f);
			Assert.False(message.gameObject.activeSelf);
			message.gameObject.SetActive(true);
			Assert.Equal(1f, group.alpha);
		}

		[Fact]
		public void PoolHandsOutFreeObjectsAndTakesThemBack()
		{
			Engine.Reset();
			var prefab = new GameObject("Ball");
			Singleton<PoolManager>.Instance.AddPool(new PoolLeader("Projectiletom", new List<GameObject> { prefab }, 2));
			PoolLeader pool = Singleton<PoolManager>.Instance.GetPoolByName("Projectiletom", 0);
			Assert.Null(Singleton<PoolManager>.Instance.GetPoolByName("Projectilebob"));

			GameObject first = pool.GetItem(true, 0);
			GameObject second = pool.GetItem(true, 0);
			Assert.NotSame(first, second);
			Assert.True(first.activeSelf);
			Assert.Same(Singleton<PoolManager>.Instance.transform, first.transform.parent);
			// Both made up front are out, so the pool grows.
			GameObject third = pool.GetItem(true);
			Assert.NotSame(first, third);
			Assert.NotSame(second, third);

			// Handed-out objects never return on their own.
			Engine.Run(30);
			Assert.True(first.activeSelf);

			second.transform.SetParent(null);
			second.GetComponent<PoolChild>().ReturnToPool();
			Assert.False(second.activeSelf);
			Assert.Same(Singleton<PoolManager>.Instance.transform, second.transform.parent);
			Assert.Same(second, pool.GetItem(true, 0));
		}

		[Fact]
		public void BallisticArcsPassThroughTheTarget()
		{
			// As FlyingCoinsGenerator sets them up: shot power 10, speed multiplier 1.5.
			float power = 15f;
			float gravity = power * power / (2 * 10f);
			Vector3 start = new Vector3(-8f, 1f, 0f);
			Vector3 target = new Vector3(6f, -2f, 0f);

			int solutions = TrajectoryComputer.solve_ballistic_arc(start, power, target, gravity, out Vector3 low, out Vector3 high);
			Assert.Equal(2, solutions);
			Assert.True(low.y < high.y);
			foreach (Vector3 velocity in new[] { low, high })
			{
				Assert.Equal(power, velocity.magnitude, 3);
				var parameters = new TrajectoryComputer.TrajectoryParameters(1f, gravity, velocity, power);
				float arrival = (target.x - start.x) / velocity.x;
				Vector2 reached = TrajectoryComputer.CalculatePosition(parameters, arrival, start);
				Assert.Equal(target.y, reached.y, 3);
				// Past the top of the arc the flight points down.
				Assert.True(TrajectoryComputer.CalculateDirection(parameters, arrival).y < 0f);
			}

			// Out of reach: no solution, and the callers keep an angle of 0.
			Assert.Equal(0, TrajectoryComputer.solve_ballistic_arc(start, power, new Vector3(200f, 0f, 0f), gravity, out low, out high));
		}

		[Fact]
		public void LocalizationSwitchesLanguage()
		{
			Engine.Reset();
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "001_JaltaTor", "StreamingAssets");

			var go = new GameObject("Title");
			go.AddComponent<TextMeshProUGUI>();
			var localized = go.AddComponent<TextLocalizedBehaviour>();
			localized.Key = "HUB_SHOP_GET_MORE_GOLD";

			string firstLanguage = Localization.Instance.CurrentLanguage;
			int changes = 0;
			Action counter = () => changes++;
			Localization.Instance.OnLocalizationChanged += counter;
			while (Localization.Instance.CurrentLanguage != "English")
			{
				Localization.Instance.SetNextLanguage();
			}
			Assert.Equal("Get more gold", localized.text.text);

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
