/*
 * Shows one region's buildings in one of several states and toggles its cages and activity
 * objects. Each FixableAsset keeps exactly one of its three HouseConstructionSpots variants
 * visible, chosen by the stored upgrade status. Cages record their starting local transform in
 * Awake so Lock can put them back later. Activities are objects whose IActivity components are
 * started and stopped together when the unlocked-cage count changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
	public class BuildingCarousel : MonoBehaviour
	{
		/// <summary>
		/// One house with a separate object for each state; Status and the visible variant are kept
		/// in step by SetUpgrade.
		/// </summary>
		[System.Serializable]
		public class FixableAsset
		{
			#region Inspector Fields

			private EUpgradeType _status;

			public HouseConstructionSpots broken;
			public HouseConstructionSpots fixing;
			public HouseConstructionSpots fixe;

			#endregion

			#region Properties

			public EUpgradeType Status
			{
				get { return _status; }
				set { _status = value; }
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Hides all three variants first, so any earlier variant is cleared. A value outside
			/// BROKEN, FIXING and FIX still gets stored but leaves every variant hidden.
			/// </summary>
			public void SetUpgrade(EUpgradeType eUpgradeType)
			{
				broken.gameObject.SetActive(false);
				fixing.gameObject.SetActive(false);
				fixe.gameObject.SetActive(false);

				_status = eUpgradeType;

				switch (eUpgradeType)
				{
					case EUpgradeType.BROKEN:
						broken.gameObject.SetActive(true);
						break;
					case EUpgradeType.FIXING:
						fixing.gameObject.SetActive(true);
						break;
					case EUpgradeType.FIX:
						fixe.gameObject.SetActive(true);
						break;
					default: break;
				}
			}

			/// <summary>
			/// Returns the variant that matches the stored status, or null when the status is not
			/// one of the three known values.
			/// </summary>
			public HouseConstructionSpots GetHouseConstructionSpots()
			{
				switch (Status)
				{
					case EUpgradeType.BROKEN:
						return broken;
					case EUpgradeType.FIXING:
						return fixing;
					case EUpgradeType.FIX:
						return fixe;
					default:
						return null;
				}
			}

			#endregion
		}

		public enum EUpgradeType
		{
			BROKEN = 0,
			FIXING = 1,
			FIX = 2
		}

		#region Public Fields

		public List<FixableAsset> houseList = new List<FixableAsset>();

		public List<BuilderCage> cageList = new List<BuilderCage>();

		public List<GameObject> goActivities = new List<GameObject>();

		public Transform offset;

		public GameObject tomIsland;

		#endregion

		#region Private Fields

		/// <summary>
		/// These three lists run parallel to cageList by index, are filled only in Awake, and are
		/// read by Lock.
		/// </summary>
		private List<Vector3> originalCagePosition = new List<Vector3>();
		private List<Vector3> originalCageScale = new List<Vector3>();
		private List<Quaternion> originalCageRotation = new List<Quaternion>();

		#endregion

		#region Public Methods

		/// <summary>
		/// The transforms are recorded before Unlock hides each cage, so Lock can restore the
		/// untouched pose even after animations move it.
		/// </summary>
		public void Awake()
		{
			for (int i = 0; i < cageList.Count; ++i)
			{
				originalCagePosition.Add(cageList[i].transform.localPosition);
				originalCageScale.Add(cageList[i].transform.localScale);
				originalCageRotation.Add(cageList[i].transform.localRotation);

				Unlock(i);
			}

			for (int i = 0; i < goActivities.Count; ++i)
			{
				goActivities[i].SetActive(false);
			}
		}

		/// <summary>
		/// Steps the status by one through the enum's integer values. A house already at FIX (2)
		/// becomes 3, which matches no case, so all its variants end hidden.
		/// </summary>
		public void Upgrade(int houseIndex)
		{
			var oldStatus = GetStatus(houseIndex);
			int newStatus = oldStatus + 1;
			SetUpgrade(houseIndex, newStatus);
		}

		public HouseConstructionSpots GetHouseConstructionSpots(int houseIndex)
		{
			return houseList[houseIndex].GetHouseConstructionSpots();
		}

		public void SetUpgrade(int houseIndex, int newStatus)
		{
			houseList[houseIndex].SetUpgrade((EUpgradeType)newStatus);
		}

		public int GetStatus(int houseIndex)
		{
			return (int)houseList[houseIndex].Status;
		}

		/// <summary>
		/// Cages below the unlocked count are hidden and the rest are locked. For example,
		/// totalCageUnlock 2 hides cages 0 and 1 and locks cages 2 and up.
		/// </summary>
		public void SetCageCondition(int cageIndex, int totalCageUnlock)
		{
			if (cageIndex < totalCageUnlock)
			{
				Unlock(cageIndex);
			}
			else
			{
				Lock(cageIndex);
			}
		}

		public void Unlock(int cageIndex)
		{
			cageList[cageIndex].gameObject.SetActive(false);
		}

		/// <summary>
		/// Resets the pose recorded in Awake before showing the cage, then restarts its animator in
		/// the locked state.
		/// </summary>
		public void Lock(int cageIndex)
		{
            cageList[cageIndex].transform.localPosition = originalCagePosition[cageIndex];
            cageList[cageIndex].transform.localScale = originalCageScale[cageIndex];
            cageList[cageIndex].transform.localRotation = originalCageRotation[cageIndex];
            cageList[cageIndex].gameObject.SetActive(true);
            AnimalMenuAnimationControlleur cageAnimalAnimator = cageList[cageIndex].AnimalAnimator;
            cageAnimalAnimator.StopCurrentState();
            cageAnimalAnimator.RequestState(EAnimalMenuAnimationState.locked);
		}

		/// <summary>
		/// Picks one activity per unlocked-cage count and clamps it to the last one. For example, 5
		/// unlocked cages with 3 activities gives index 2. A count of 0 would give index -1, so
		/// callers pass only positive counts.
		/// </summary>
		public void SetCurrentActivity(int totalCageNumber)
		{
			if (goActivities.Count > 0)
			{
				int index = totalCageNumber - 1;
				if (index >= goActivities.Count)
				{
					index = goActivities.Count - 1;
				}

				goActivities[index].SetActive(true);

				var calComponent = goActivities[index].GetComponents<IActivity>();

                for (int i = 0; i < calComponent.Length; i++)
				{
					calComponent[i].Init();
					calComponent[i].Behave();
				}
			}
		}

		/// <summary>
		/// Only active objects are stopped, so calling this again, or while nothing runs, does
		/// nothing.
		/// </summary>
		public void StopActivesActivities()
		{
			for (int i = 0; i < goActivities.Count; ++i)
			{
				if (goActivities[i].activeSelf)
				{
					foreach (var component in goActivities[i].GetComponents<IActivity>())
					{
						component.Stop();
					}
					goActivities[i].SetActive(false);
				}
			}
		}

		#endregion
	}
}
