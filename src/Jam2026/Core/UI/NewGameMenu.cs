using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using Jam2026.Core.ServiceLocation;
using Jam2026.Core.Player;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Specific navigation for the New Game setup screen.
	/// Handles seamless media loading without stutter.
	/// Uses LeanTween for smooth camera transitions and reveals UI after camera stops.
	/// </summary>
	public class NewGameMenu : Menu
	{
		[Header("--- ANIMATION SETTINGS ---")]
		[SerializeField] private float _transitionTime = 1.8f;
		/// <summary>
		/// World Z the camera moves to; with the near clip change this brings the view up to the
		/// character.
		/// </summary>
		[SerializeField] private float _targetZPosition = -9.5f;
		[SerializeField] private float _targetNearClip = 0.67f;
		[SerializeField] private LeanTweenType _easeType = LeanTweenType.easeInOutCubic;

		[Header("Scene References")]
		[SerializeField] private Camera _mainCamera;
		[SerializeField] private Renderer _characterRenderer;

		[Header("UI Panels")]
		[SerializeField] private GameObject _snapPanel;

		[Header("UI Components")]
		[SerializeField] private RawImage _webcamDisplay;
		[SerializeField] private MainMenuButton _backButton;
		[SerializeField] private MainMenuButton _captureButton;

		[Header("--- WEBCAM ZOOM SETTINGS ---")]
		[SerializeField] private float _digitalZoomSensitivity = 0.5f;
		[SerializeField] private float _maxDigitalZoom = 3f;

		private float _currentWebcamScale = 1f;
		private float _originalZ;
		private float _originalClip;

		private CancellationTokenSource _cts;
		private bool _isZoomedIn;

		private void Awake()
		{
			// Save original presentation camera settings
			if (_mainCamera != null)
			{
				// Captured once at Awake so backing out always returns to the first pose, not
				// wherever a tween stopped.
				_originalZ = _mainCamera.transform.position.z;
				_originalClip = _mainCamera.nearClipPlane;
			}

			// Button Setup
			SetupButton(_backButton);
			_backButton.GetComponent<Button>().onClick.AddListener(OnBackClicked);

			SetupButton(_captureButton);
			_captureButton.GetComponent<Button>().onClick.AddListener(OnCaptureClicked);

			// Reset View
			_snapPanel.SetActive(false);
			// The snap panel starts hidden and is only shown after the zoom finishes.
			_backButton.gameObject.SetActive(true);

			_firstSelectedButton = _backButton;
		}

		public override void Show()
		{
			base.Show();

			if (_backButton != null)
			{
				_backButton.gameObject.SetActive(true);
				// Moving last puts the back button above sibling panels so it stays visible and
				// clickable.
				_backButton.transform.SetAsLastSibling();
			}

			StartZoomSequence().Forget();
		}

		private void Update()
		{
			// Zooming only works once the zoom is done and the snap panel is showing.
			if (_isZoomedIn && _snapPanel.activeSelf)
			{
				HandleWebcamZoom();
			}
		}

		private void HandleWebcamZoom()
		{
			float scrollDelta = UnityEngine.Input.mouseScrollDelta.y;

			if (Mathf.Abs(scrollDelta) > 0.01f)
			{
				// One scroll notch at 0.5 sensitivity adds 0.5, so 1 to 3 takes four notches.
				_currentWebcamScale += scrollDelta * _digitalZoomSensitivity;

				// Optional safety clamp to prevent weird layout/rendering glitches at extreme scales
				_currentWebcamScale = Mathf.Clamp(_currentWebcamScale, 1f, _maxDigitalZoom);

				// Apply scale while keeping reflection correct (preserve negative X scale)
				_webcamDisplay.rectTransform.localScale = new Vector3(-1f, 1f, 1f) * _currentWebcamScale;
			}
		}

		private async UniTaskVoid StartZoomSequence()
		{
			// Guards against a second Show starting a second camera and tween while already
			// zoomed.
			if (_isZoomedIn) return;
			_isZoomedIn = true;

			_cts = new CancellationTokenSource();
			_backButton.gameObject.SetActive(true);

			// 1. Boot up media (Fire and continue)
			if (ServiceLocator.Get<FacePhotoService>() is { }faceService)
			{
				// It's safe and reliable to fire this synchronously alongside the zoom tween
				faceService.StartCamera(_webcamDisplay).Forget();
			}

			// 2. Fire LeanTween animations
			LeanTween.moveZ(_mainCamera.gameObject, _targetZPosition, _transitionTime).setEase(_easeType);

			float currentClip = _mainCamera.nearClipPlane;
			// Near clip eases along with the move so geometry close to the lens is cut away in
			// step with the zoom.
			LeanTween.value(_mainCamera.gameObject, currentClip, _targetNearClip, _transitionTime)
					 .setEase(_easeType)
					 .setOnUpdate((float val) =>
					 {
						 _mainCamera.nearClipPlane = val;
					 });

			// 3. Wait using native UniTask timing
			try
			{
				// Async wait that matches the animation duration
				await UniTask.Delay(TimeSpan.FromSeconds(_transitionTime), ignoreTimeScale: false, PlayerLoopTiming.Update, _cts.Token);

				// 4. Animation finished smoothly! Reveal snap UI.
				_snapPanel.SetActive(true);
				_backButton.gameObject.SetActive(true);
				_backButton.transform.SetAsLastSibling();

				// Focus goes to capture so a controller user can shoot at once.
				SelectButton(_captureButton);
			}
			catch (OperationCanceledException)
			{
				// Cancelled by back press: keep the snap UI hidden
				_snapPanel.SetActive(false);
			}
		}

		// --- Snapping & Loading Logic ---

		private void OnCaptureClicked()
		{
			// 1. Get service and capture face
			FacePhotoService faceService = ServiceLocator.Get<FacePhotoService>();
			// With no service registered, capture does nothing and the scene stays put.
			if (faceService == null) return;

			// Capture a square image of the face
			Texture2D faceTexture = faceService.CaptureSquare(1f);

			// 2. Apply face to character mesh render targets
			if (_characterRenderer != null)
			{
				// Applies to the second material slot via the .materials array accessor in Unity
				Material[] mats = _characterRenderer.materials;
				// Needs at least two slots; slot 1 takes the face, and the array is reassigned
				// because the getter returns copies.
				if (mats.Length > 1)
				{
					mats[1].mainTexture = faceTexture;
					_characterRenderer.materials = mats;
				}
			}

			// Force-load from the root of the Resources folder to bypass subfolder path issues
			Material sharedMat = Resources.Load<Material>("FaceMat");
			if (sharedMat != null)
			{
				sharedMat.mainTexture = faceTexture;
				Debug.Log("Applied face to Resources/FaceMat successfully.");
			}
			else
			{
				Debug.LogWarning("Could not find 'FaceMat' in Resources folder! Make sure it is located at 'Assets/Resources/FaceMat.mat'");
			}

			// 3. Save the cropped face to disk
			faceService.SaveTextureToDisk();

			// 4. Stop camera to free system resources
			faceService.StopCamera();

			// 5. Load school scene
			Debug.Log("Photo applied. Loading School...");
			SceneManager.LoadScene("School");
		}

		// --- Navigation & Resets ---

		private void OnBackClicked()
		{
			// When zoomed, back first undoes the zoom and leaves the stack only after the camera
			// returns.
			if (_isZoomedIn)
			{
				// If already zoomed in: cancel async waiting gracefully without returning to main menu!
				if (_cts != null)
				{
					// Cancelling makes a pending wait throw, so the snap panel is not revealed
					// after backing out.
					_cts.Cancel();
					_cts.Dispose();
					_cts = null;
				}

				_isZoomedIn = false;
				_snapPanel.SetActive(false);

				// Reset Zoom back to 1.0
				_currentWebcamScale = 1f;
				_webcamDisplay.rectTransform.localScale = new Vector3(-1f, 1f, 1f);

				ServiceLocator.Get<FacePhotoService>()?.StopCamera();

				// Reverse zoom in place
				LeanTween.moveZ(_mainCamera.gameObject, _originalZ, _transitionTime).setEase(_easeType);

				float currentNearClip = _mainCamera.nearClipPlane;
				// MenuService.Back runs in the complete callback, so this menu stays up until the
				// camera is fully back.
				LeanTween.value(_mainCamera.gameObject, currentNearClip, _originalClip, _transitionTime)
						 .setEase(_easeType)
						 .setOnUpdate((float val) =>
						 {
							 _mainCamera.nearClipPlane = val;
						 })
						 .setOnComplete(() =>
						 {
							 // Defer exit back to Main Menu stack AFTER pullback finishes
							 MenuService?.Back();
						 });
			}
			else if (!LeanTween.isTweening(_mainCamera.gameObject))
			{
				// Not zoomed in and the camera at rest: return to the previous menu right away.
				// During the pullback its complete callback goes back, so a second press waits.
				MenuService?.Back();
			}
		}

		public override bool OnBackPressed()
		{
			// Consumes back only while zoomed; otherwise the stack does its default pop.
			if (_isZoomedIn)
			{
				OnBackClicked();
				return true;
			}

			return false;
		}
	}
}
