/*
 * Drives the in-game HUD: a countdown or count-up timer shown as minutes:seconds:hundredths, a
 * mask indicator that follows mask toggle events, and the win and lose menus. Update advances the
 * timer each frame. When a countdown reaches zero, the timer clamps to zero, stops and calls
 * LooseGame. WinGame and LooseGame both stop the timer before asking the menu service to open
 * their menu, so the displayed time freezes at the moment the game ends.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Jam2026.Core; 
using Jam2026.Core.ServiceLocation; 
using Jam2026.Core.VisualEffects;
using Jam2026.Core.Management;


namespace Jam2026.Core.UI
{
    public class HUDMenu : Menu
    {
        [Header("Game Over Menus")]
        [SerializeField] private Menu _winMenu;
        [SerializeField] private Menu _loseMenu;

        [Header("Mask Layout")]
        [SerializeField] private GameObject _maskLayout;
        [SerializeField] private UnityEngine.UI.Image _maskImage;
        [SerializeField] private Sprite _maskNormal;
        [SerializeField] private Sprite _maskFill;
        [SerializeField] private GameObject _maskShine;

        [Header("Timer Settings")]
        [SerializeField] private GameObject _timerLayout;
        [SerializeField] private TMP_Text _timerText;
        [SerializeField] private bool _countDown = true;
        [Tooltip("Starting time in seconds.")]
        [SerializeField] private float _initialSeconds = 0f;
        [SerializeField] private bool _runOnStart = false;

        private float _currentTime;
        private bool _isRunning;
        private bool _isMaskOn = false;

        private void Awake()
        {
            // Clears the _stopsPlayer flag inherited from Menu for this menu. Subscribes to mask
            // toggle events, which OnDestroy unsubscribes so the event bus keeps no reference to a
            // destroyed HUD.
            _stopsPlayer = false;
            EventBus.OnMaskToggle += SetMaskState;
        }

        private void OnDestroy()
        {
            EventBus.OnMaskToggle -= SetMaskState;
        }

        void Start()
        {
            // With _runOnStart set, the timer starts running from _initialSeconds. Otherwise it
            // only displays that value until SetupTimer or ResumeTimer is called.
            if (_runOnStart)
            {
                SetupTimer(_initialSeconds, true);
            }
            else
            {
                _currentTime = _initialSeconds;
                UpdateTimerVisuals();
            }

            // Starts with the normal mask sprite and the shine hidden, whatever state the scene
            // was saved in.
            SetMaskState(false);
        }

        void Update()
        {
            HandleTimer();
        }


        public void WinGame()
        {
            StopTimer();

            if (_winMenu != null)
            {
                MenuService?.OpenMenu(_winMenu); 
            }
        }

        public void LooseGame()
        {
            StopTimer();

            if (_loseMenu != null)
            {
                MenuService?.OpenMenu(_loseMenu);
            }
        }

        // --- Mask Functions ---

        public void SetMaskState(bool isOn)
        {
            _isMaskOn = isOn;

            if (_maskImage != null)
            {
                _maskImage.sprite = isOn ? _maskFill : _maskNormal;
            }

            if (_maskShine != null)
            {
                _maskShine.SetActive(isOn);
            }
        }

        public void ToggleMask()
        {
            SetMaskState(!_isMaskOn);
        }

        // --- Timer Functions ---

        private void HandleTimer()
        {
            if (!_isRunning)
            {
                return;
            }
            
            if (_countDown)
            {
                _currentTime -= Time.deltaTime;
                // Reaching or passing zero clamps the time to 0, stops the timer, draws 00:00:00
                // and triggers the loss. For example, 0.01 seconds left with a 0.02-second frame
                // ends here. Because _isRunning is now false, later frames return early, so the
                // loss fires once.
                if (_currentTime <= 0f)
                {
                    _currentTime = 0f;
                    _isRunning = false;
                    UpdateTimerVisuals();
                    LooseGame();
                }
            }
            else
            {
                _currentTime += Time.deltaTime;
            }
            
            // Skipped after the countdown ends, because the zero time was already drawn above.
            if (_isRunning)
            {
                 UpdateTimerVisuals();
            }
        }

        /// <summary>
        /// Also shows the timer layout. With startImmediately false, the value is drawn but does
        /// not advance until ResumeTimer is called.
        /// </summary>
        public void SetupTimer(float seconds, bool startImmediately = true)
        {
            _currentTime = seconds;
            _isRunning = startImmediately;
            
            if (_timerLayout != null)
            {
                _timerLayout.SetActive(true);
            }
            
            UpdateTimerVisuals();
        }

        public void StopTimer()
        {
            _isRunning = false;
        }

        public void ResumeTimer()
        {
            _isRunning = true;
        }

        private void UpdateTimerVisuals()
        {
            if (_timerText == null) return;

            int minutes = Mathf.FloorToInt(_currentTime / 60);
            int seconds = Mathf.FloorToInt(_currentTime % 60);
            // For 75.456 seconds, minutes is 1, seconds is 15 and hundredths is 45, displayed as
            // 01:15:45.
            int milliseconds = Mathf.FloorToInt((_currentTime * 100) % 100);

            _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, milliseconds);
        }
    }
}
