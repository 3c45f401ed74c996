/*
 * Lose screen that plays a timed screamer before offering retry and quit. Show starts an async
 * sequence that reveals the screamer model and display, plays the scream and waits _scareDuration
 * seconds. It then hides the screamer, shows the buttons, starts the lose music and selects retry.
 * Hide cancels the pending wait through the shared token source, and the cancel path hides the
 * screamer without showing the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Cysharp.Threading.Tasks; 
using System;
using System.Threading;
using Jam2026.Core.ServiceLocation;

namespace Jam2026.Core.UI
{
    public class LoseMenu : Menu
    {
        [Header("Screamer Setup")]
        [Tooltip("The 3D Object containing the Enemy and the Camera rendering to the Texture.")]
        [SerializeField] private GameObject _enemyScreamerModel; 
        [SerializeField] private RawImage _screamerDisplay; 
        [SerializeField] private float _scareDuration = 2.5f; 

        [Header("Buttons")]
        [SerializeField] private GameObject _buttonsLayout;   
        [SerializeField] private MainMenuButton _tryAgainBtn;
        [SerializeField] private MainMenuButton _quitBtn;

        [Header("Audio")]
        [SerializeField] private AudioClip _screamSound;
        [SerializeField] private AudioClip _bgMusicLose;

        private CancellationTokenSource _cts;

        private void Awake()
        {
            // Both buttons must be assigned and carry a Button component, since listeners are
            // added without checks. The screamer and the buttons start hidden until Show runs.
            SetupButton(_tryAgainBtn);
            _tryAgainBtn.GetComponent<Button>().onClick.AddListener(OnTryAgainClicked);

            SetupButton(_quitBtn);
            _quitBtn.GetComponent<Button>().onClick.AddListener(OnQuitClicked);

            if (_enemyScreamerModel != null) _enemyScreamerModel.SetActive(false);
            if (_buttonsLayout != null) _buttonsLayout.SetActive(false);

            if (_screamerDisplay != null) _screamerDisplay.gameObject.SetActive(false);

            _firstSelectedButton = _tryAgainBtn;
        }

        public override void Show()
        {
            base.Show();
            PlayScreamerSequence().Forget();
        }

        public override void Hide()
        {
            // Cancelling makes the pending Delay throw OperationCanceledException inside
            // PlayScreamerSequence, so the sequence ends without showing the buttons or starting
            // the music.
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
            
            if (_enemyScreamerModel != null) _enemyScreamerModel.SetActive(false);
            if (_screamerDisplay != null) _screamerDisplay.gameObject.SetActive(false);

            base.Hide();
        }

        private async UniTaskVoid PlayScreamerSequence()
        {
            // A new token source for each sequence. Hide clears the field, so a later Show gets a
            // fresh, uncancelled token.
            _cts = new CancellationTokenSource();

            try
            {
                // The buttons stay hidden while the screamer plays, so retry cannot be pressed
                // early.
                _buttonsLayout.SetActive(false);

                if (_enemyScreamerModel != null) _enemyScreamerModel.SetActive(true);
                
                if (_screamerDisplay != null) _screamerDisplay.gameObject.SetActive(true); 

                ServiceLocator.Get<IAudioService>()?.PlaySFX(_screamSound);

                // With the default of 2.5, the screamer stays on screen for 2.5 seconds before the
                // buttons appear.
                await UniTask.Delay(TimeSpan.FromSeconds(_scareDuration), cancellationToken: _cts.Token);

                if (_screamerDisplay != null) _screamerDisplay.gameObject.SetActive(false);
                if (_enemyScreamerModel != null) _enemyScreamerModel.SetActive(false);

                _buttonsLayout.SetActive(true);
                
                ServiceLocator.Get<IAudioService>()?.PlayMusic(_bgMusicLose);
                
                SelectButton(_tryAgainBtn);
            }
            catch (OperationCanceledException)
            {
                if (_screamerDisplay != null) _screamerDisplay.gameObject.SetActive(false);
                if (_enemyScreamerModel != null) _enemyScreamerModel.SetActive(false);
            }
        }

        private void OnTryAgainClicked()
        {
            // Reloads the active scene by name, which restarts the level from its initial state.
            string currentScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene(currentScene);
        }

        private void OnQuitClicked()
        {
            SceneManager.LoadScene("MainMenu");
        }

        /// <summary>
        /// Returns true without closing the menu or changing anything.
        /// </summary>
        public override bool OnBackPressed()
        {
            return true; 
        }
    }
}
