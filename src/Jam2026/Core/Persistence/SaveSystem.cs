/*
 * Writes and reads one checkpoint as indented JSON in a single file under
 * Application.persistentDataPath. SaveSystem is registered in ServiceLocator so other code can
 * reach it, and each save overwrites the whole file.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Jam2026.Core.ServiceLocation;
using UnityEngine.SceneManagement;

namespace Jam2026.Core.Persistence
{
    [System.Serializable]
    public class CheckpointData
    {
        public string LastSceneName;
        public float[] PlayerPosition; // [x, y, z]
        public bool HasMask;
        
        // Sublist of "items" that the player has gathered
        public List<string> CollectedItems;
        public int MaskEnergy;

        /// <summary>
        /// The list and array start non-null, so a new checkpoint has position zero and no items.
        /// </summary>
        public CheckpointData()
        {
            CollectedItems = new List<string>();
            PlayerPosition = new float[3];
        }
    }

    public class SaveSystem : MonoBehaviour, IGameService
    {
        // Strict local path for saving data
        private string _savePath;

        private void Awake()
        {
            ServiceLocator.Register<SaveSystem>(this);
            // Built in Awake; SaveGame and LoadGame both depend on it being set first.
            _savePath = Path.Combine(Application.persistentDataPath, "savegame.json");
        }

        private void OnDestroy()
        {
            ServiceLocator.Unregister<SaveSystem>(this);
        }

        public void SaveCurrentState()
        {
            // Only the scene name is filled here; position, mask, items and energy keep their
            // default values.
            CheckpointData data = new();
            data.LastSceneName = SceneManager.GetActiveScene().name;
            SaveGame(data);
        }

        public void SaveGame(CheckpointData data)
        {
            string json = JsonUtility.ToJson(data, true);
            File.WriteAllText(_savePath, json);

            Debug.Log($"Game Saved to {_savePath}");
        }

        public CheckpointData LoadGame()
        {
            // With no file yet this returns null, so callers must check before reading any fields.
            if (File.Exists(_savePath))
            {
                string json = File.ReadAllText(_savePath);
                return JsonUtility.FromJson<CheckpointData>(json);
            }
            else
            {
                Debug.LogWarning("No save file found.");
                return null;
            }
        }
    }
}
