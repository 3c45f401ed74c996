using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using Jam2026.Core.ServiceLocation;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Manages the Credits screen. Automatically scrolls up and detects manual interruptions.
	/// </summary>
	public class CreditsMenu : Menu
	{
		[Header("Credits Specifics")]
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private RectTransform _content;
		[Header("Scroll Settings")]
		[SerializeField] private float _scrollSpeed = 0.05f;
		[SerializeField] private float _pauseDuration = 5f;
		[SerializeField] private GameObject _endImage;
		[SerializeField] private float _endShakeStrength = 15f;

		[Header("Navigation")]
		[SerializeField] private MainMenuButton _backButton;

		/// <summary>
		/// One source per Show; Hide cancels it and stops both the scroll loop and the input
		/// monitor together.
		/// </summary>
		private CancellationTokenSource _cts;
		private bool _isPausedByPlayer;
		private float _lastScrollPos;

		private void Awake()
		{
			SetupButton(_backButton);
			_backButton.GetComponent<Button>().onClick.AddListener(() => MenuService?.Back());

			_firstSelectedButton = _backButton;
		}

		public override void Show()
		{
			base.Show();
			ResetCredits();

			// A fresh source each time, because Hide disposes the old one and a disposed token
			// cannot be reused.
			_cts = new CancellationTokenSource();
			StartSequence(_cts.Token).Forget();
		}

		public override void Hide()
		{
			if (_cts != null)
			{
				_cts.Cancel();
				_cts.Dispose();
				_cts = null;
			}
			// The end shake loops for ever, so it stops with the menu.
			LeanTween.cancel(_endImage);

			base.Hide();
		}

		private void ResetCredits()
		{
			_endImage.SetActive(false);
			// 1.0f is the top of the scroll rect
			_scrollRect.verticalNormalizedPosition = 1f;
			// Matched to the reset position so the first monitor frame does not read the jump to
			// the top as a manual scroll.
			_lastScrollPos = 1f;
			_isPausedByPlayer = false;
		}

		private async UniTaskVoid StartSequence(CancellationToken token)
		{
			// Let the layout recalculate after enabling the GameObject
			await UniTask.WaitForEndOfFrame(this);

			// Run the main auto-scroll loop
			StartAutoScroll(token).Forget();

			// Start the parallel input listener
			MonitorManualInput(token).Forget();
		}

		/// <summary>
		/// Moves down at _scrollSpeed normalized units per second, e.g. 0.05 takes about 20 s from
		/// top (1) to bottom (0), longer while paused by the player.
		/// </summary>
		private async UniTaskVoid StartAutoScroll(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				// Only scroll if the player isn't overriding it
				if (!_isPausedByPlayer && _scrollRect.verticalNormalizedPosition > 0)
				{
					_scrollRect.verticalNormalizedPosition -= _scrollSpeed * Time.deltaTime;

					// We reached the bottom (position 0)
					if (_scrollRect.verticalNormalizedPosition <= 0.001f)
					{
						_scrollRect.verticalNormalizedPosition = 0f;
						await TriggerEndSequence(token);
						break;
					}
				}
				// Passing the token makes the yield throw on cancel, which ends this
				// fire-and-forget loop.
				await UniTask.Yield(PlayerLoopTiming.Update, token);
			}
		}

		/// <summary>
		/// Guesses at manual scrolling by comparing each frame's movement with what auto-scroll
		/// alone would do.
		/// </summary>
		private async UniTaskVoid MonitorManualInput(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				float currentScroll = _scrollRect.verticalNormalizedPosition;

				// If the scroll position changed but NOT because of our auto-scroll
				// (We check if the difference is greater than what the auto-scroll * deltaTime would be)
				float expectedAutoScrollDelta = _scrollSpeed * Time.deltaTime;
				float actualDelta = Mathf.Abs(currentScroll - _lastScrollPos);

				// Changes under 0.0005 are treated as jitter, and a running pause is not
				// restarted.
				if (actualDelta > 0.0005f && !_isPausedByPlayer)
				{
					// Allows 50% slack over the expected step, e.g. 0.05 * 0.016 = 0.0008, so
					// anything above 0.0012 counts as the player.
					if (actualDelta > expectedAutoScrollDelta * 1.5f)
					{
						PauseAutoScroll(token).Forget();
					}
				}

				_lastScrollPos = currentScroll;
				await UniTask.Yield(token);
			}
		}

		private async UniTaskVoid PauseAutoScroll(CancellationToken token)
		{
			_isPausedByPlayer = true;
			try
			{
				// Wait for the pause duration (scaled game time)
				await UniTask.Delay(TimeSpan.FromSeconds(_pauseDuration), ignoreTimeScale: false, PlayerLoopTiming.Update, token);
			}
			catch (OperationCanceledException) { return; }

			_isPausedByPlayer = false;
		}

		private async UniTask TriggerEndSequence(CancellationToken token)
		{
			_endImage.SetActive(true);

			// Clears any earlier tween on the image so the shakes do not pile up.
			LeanTween.cancel(_endImage);
			LeanTween.rotateAroundLocal(_endImage, Vector3.forward, _endShakeStrength, 0.2f)
					 .setEase(LeanTweenType.punch)
					 .setLoopClamp();

			await UniTask.CompletedTask;
		}

		public override bool OnBackPressed()
		{
			// False leaves back handling to the caller, unlike the win screen.
			return false;
		}
	}
}
