/*
 * Owns the player's SaveData. When the component wakes it loads the data from a file under
 * Application.persistentDataPath, or creates a fresh instance if the file is missing, unreadable
 * or from another save version. Saves are merged into a delayed coroutine that writes at the end
 * of the frame and, when requested, also passes the data to JALNERIA.Instance.ChangeUserState.
 * SyncWithVessel merges remote O7SaveData into the local data field by field, only adding entries
 * or raising values, and then saves locally.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JaltaTor.Data {
	 public class SaveController : MonoBehaviour {
        /// <summary>
        /// Data written under a different version number is discarded on load and replaced by a new
        /// SaveData, not converted.
        /// </summary>
        const int SaveVersion = 9;
        SaveData _saveData;
        public SaveData SaveData {
            get { return _saveData; }
        }

        string _saveFileDirectory;
        const string SaveFileName = "jaltator.data";
        string _saveFilePath;

        /// <summary>
        /// Loads or creates the data, then runs InitialiseData and SaveLocal in every case, so a
        /// fresh or replaced save is written back at the end of the first frame.
        /// </summary>
        void Awake() {
            _saveFileDirectory = Application.persistentDataPath + "/save/";
            _saveFilePath = _saveFileDirectory + SaveFileName;

            bool loadSaveData = File.Exists(_saveFilePath);

            if (loadSaveData) {
                try {
                    _saveData = FileExt.Load<SaveData>(_saveFileDirectory, SaveFileName);

                    if (_saveData.SaveVersion != SaveVersion) {
                        loadSaveData = false;
                    }
                }
                catch (System.Exception e) {
                    JALNERIA.Log($"Error! Can't load player data:\n{e}");
                    loadSaveData = false;
                }
            }

            if (!loadSaveData) {
                _saveData = new SaveData(SaveVersion);
            }

            _saveData.InitialiseData();
            SaveLocal();
        }

        public void SaveLocalAndO7(bool forceImmediate = false) {
            Save(true, forceImmediate);
        }

        public void SaveLocal() {
            Save(false, false);
        }

        /// <summary>
        /// With no save pending, a new delayed save starts. A pending save is replaced only when
        /// forceImmediate is set or when this request adds a remote push the pending one lacks;
        /// otherwise the pending save already covers it, since it writes whatever _saveData holds
        /// when it runs. For example, SaveLocal then SaveLocalAndO7() in one frame restart as one
        /// remote save, while the reverse order keeps the first.
        /// </summary>
        void Save(bool vesselSave, bool forceImmediate = false) {
            bool startSaveCoroutine = false;
            if(_coroutineDelayedSave != null) {
                if (forceImmediate || !_nextVesselSave && vesselSave) {
                    StopCoroutine(_coroutineDelayedSave);
                    startSaveCoroutine = true;
                }
            } else {
                startSaveCoroutine = true;
            }

            if(startSaveCoroutine) {
               _coroutineDelayedSave = StartCoroutine(DelayedSave(vesselSave, forceImmediate));
            }
        }

        /// <summary>
        /// Records whether the pending coroutine will also push remotely. It is set at the
        /// coroutine's start, before its first yield, and Save reads it to decide whether to
        /// replace the coroutine.
        /// </summary>
        bool _nextVesselSave = false;
        Coroutine _coroutineDelayedSave = null;
        /// <summary>
        /// Waits until the end of the frame so that all changes made during the frame are written
        /// once. A failed write is only logged, and the remote push still runs afterwards.
        /// </summary>
        IEnumerator DelayedSave(bool vesselSave, bool forceImmediate) {
            _nextVesselSave = vesselSave;
            yield return new WaitForEndOfFrame();

            try {
                JALNERIA.Log("Local Save");
                FileExt.Save(_saveFileDirectory, SaveFileName, _saveData);
            }
            catch(System.Exception e) {
                JALNERIA.Log($"Error with saving:\n{e}");
            }

            if (vesselSave) {
                JALNERIA.Instance.ChangeUserState(_saveData, forceImmediate);
            }

            // Clearing the handle lets the next Save start a new coroutine.
            _coroutineDelayedSave = null;
        }

        /// <summary>
        /// Replaces the data with a fresh initialised instance. The file is overwritten at the end
        /// of the frame, with no remote push.
        /// </summary>
        public void Delete() {
            _saveData = new SaveData(SaveVersion);
            _saveData.InitialiseData();
            SaveLocal();
        }

        /// <summary>
        /// Characters and regions are unioned, numeric progress takes the larger of the local and
        /// remote values, and done flags are ORed, so a sync never lowers a local value. Null
        /// sections and null region entries are skipped.
        /// </summary>
        public void SyncWithVessel(O7SaveData o7SaveData) {
            // Sync Characters
            if (o7SaveData.CU != null) {
                foreach (string id in o7SaveData.CU) {
                    if (!_saveData.CharacterUnlocked.Contains(id)) {
                        _saveData.CharacterUnlocked.Add(id);
                    }
                }
            }

            // Sync Regions
            if (o7SaveData.RD != null) {
                foreach (O7SaveRegionData o7SaveRegionData in o7SaveData.RD) {
                    if (o7SaveRegionData != null) {
                        int id = _saveData.RegionData.FindIndex(e => e.Id.Equals(o7SaveRegionData.Id));
                        SaveRegionData saveData;
                        if (id == -1) {
                            saveData = new SaveRegionData(o7SaveRegionData.Id);
                            _saveData.RegionData.Add(saveData);
                        } else {
                            saveData = _saveData.RegionData[id];
                        }
                        // Pads local house levels with zeros to the remote length, then keeps the
                        // larger level for each house; for example, local [2, 1] and remote [1, 3,
                        // 2] give [2, 3, 2].
                        if (o7SaveRegionData.HL != null) {
                            // Sync House Levels
                            while (o7SaveRegionData.HL.Count > saveData.HouseLevel.Count) {
                                saveData.HouseLevel.Add(0);
                            }
                            for (int i=0; i<o7SaveRegionData.HL.Count; ++i) {
                                if (o7SaveRegionData.HL[i] > saveData.HouseLevel[i]) {
                                    saveData.HouseLevel[i] = o7SaveRegionData.HL[i];
                                }
                            }
                        }
                        // Sync stats
                        if (o7SaveRegionData.CU > saveData.CageUnlocked) {
                            saveData.CageUnlocked = o7SaveRegionData.CU;
                        }
                        if (o7SaveRegionData.BW > saveData.BattlesWin) {
                            saveData.BattlesWin = o7SaveRegionData.BW;
                        }
                        if (o7SaveRegionData.BS > saveData.BattlesStarted) {
                            saveData.BattlesStarted = o7SaveRegionData.BS;
                        }
                        if (o7SaveRegionData.LS > saveData.LevelStep) {
                            saveData.LevelStep = o7SaveRegionData.LS;
                        }
                    }
                }
            }

            // Sync currencies
            if (o7SaveData.CVs != null) {
                SyncCurrencyWithVessel(PlayerData.COINS_ID, o7SaveData.CVs.Coins);
                SyncCurrencyWithVessel(PlayerData.KEYS_ID, o7SaveData.CVs.Keys);
                SyncCurrencyWithVessel("jungle_currency", o7SaveData.CVs.JungleCurrency);
                SyncCurrencyWithVessel("desert_currency", o7SaveData.CVs.DesertCurrency);
                SyncCurrencyWithVessel("arctic_currency", o7SaveData.CVs.ArcticCurrency);
            }

            // Sync Tutorial
            if (o7SaveData.T != null) {
                if (o7SaveData.T.BS > _saveData.TutorialData.BattleStep) {
                    _saveData.TutorialData.BattleStep = o7SaveData.T.BS;
                }
                if (o7SaveData.T.MS > _saveData.TutorialData.MenuStep) {
                    _saveData.TutorialData.MenuStep = o7SaveData.T.MS;
                }
                if (o7SaveData.T.BUiS > _saveData.TutorialData.BattleUiStep) {
                    _saveData.TutorialData.BattleUiStep = o7SaveData.T.BUiS;
                }
                if (o7SaveData.T.MUiS > _saveData.TutorialData.MenuUiStep) {
                    _saveData.TutorialData.MenuUiStep = o7SaveData.T.MUiS;
                }
                if (o7SaveData.T.BD) {
                    _saveData.TutorialData.BattleDone = true;
                }
                if (o7SaveData.T.MD) {
                    _saveData.TutorialData.MenuDone = true;
                }
                if (o7SaveData.T.BUiD) {
                    _saveData.TutorialData.BattleUiDone = true;
                }
                if (o7SaveData.T.MUiD) {
                    _saveData.TutorialData.MenuUiDone = true;
                }
            }

            // Saved locally only, so the merged result is not pushed back remotely here.
            SaveLocal();
        }

        /// <summary>
        /// Takes the larger earned total and the larger spent total independently. For example,
        /// local 50 earned and 20 spent with remote 40 and 30 become 50 and 30. An unknown id gets
        /// a new entry first.
        /// </summary>
        void SyncCurrencyWithVessel(string id, O7CurrencyValue o7CurrencyValue) {
            if (o7CurrencyValue == null) {
                return;
            }
            int currencyId = _saveData.CurrenciesData.FindIndex(e => e.Id.Equals(id));
            SaveCurrencyData saveData;
            if (currencyId == -1) {
                saveData = new SaveCurrencyData(id);
                _saveData.CurrenciesData.Add(saveData);
            } else {
                saveData = _saveData.CurrenciesData[currencyId];
            }

            if (o7CurrencyValue.CC > saveData.AmountEarned) {
                saveData.AmountEarned = o7CurrencyValue.CC;
            }
            if (o7CurrencyValue.CD > saveData.AmountSpent) {
                saveData.AmountSpent = o7CurrencyValue.CD;
            }
        }

    }
}
