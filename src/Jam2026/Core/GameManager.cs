/*
 * Singleton that counts solved puzzles and hands the game's ending to the HUD menu. Awake keeps
 * the first instance and destroys only the duplicate component, not its GameObject. Once
 * OnPuzzleSolved has run twice, Win opens the win menu through the HUD and the enemy object is
 * deactivated.
 */
using Jam2026.Core;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Jam2026.Core
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance { get; private set; }

        [SerializeField] Jam2026.Core.UI.HUDMenu hudMenu;
        public GameObject enemy;


        private int solvedPuzzles = 0;

        private void Awake()
        {
            
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;
        }

        public void OnPuzzleSolved()
        {
            solvedPuzzles++;
            
            // At two or more, each further call repeats the win and the enemy deactivation. For
            // example, a third solve runs both again.
            if (solvedPuzzles >= 2)
            {
                Win();
                enemy.SetActive(false);
            }
        }

        public void Win()
        {
            hudMenu.WinGame();
        }

        public void Loose()
        {
            hudMenu.LooseGame();
        }


    }

}
