/*
 * Moves a first-person player with a CharacterController and mouse look, and handles hiding. Each
 * frame the capsule height, centre and body scale ease toward target values. Then, if input is on,
 * look runs, and outside hiding so do walking, gravity and head bob. EnterHiding and ExitHiding,
 * called from HidingInputHandler, swap those targets, move the body, and switch the StealthUI
 * icon. SetInputActive pauses look and movement and frees the cursor, and touching an Enemy-tagged
 * trigger calls Loose on GameManager.Instance.
 */
using UnityEngine;
using Jam2026.Core.Interactivity;
using Jam2026.Core.Management;

namespace Jam2026.Core.Player
{
    [RequireComponent(typeof(CharacterController))]
    public class FirstPersonController : MonoBehaviour
    {
        [Header("Movement Settings")]
        public float moveSpeed = 4.0f;
        public float sprintMultiplier = 1.5f;
        public float gravity = -15.0f;

        [Header("Look Settings")]
        public Camera playerCamera;
        public float mouseSensitivity = 2.0f;
        public float lookXLimit = 80.0f;

        [Header("Head Bob Settings")]
        public bool enableHeadBob = true;
        public float bobFrequency = 10.0f;
        public float bobAmplitude = 0.05f;
        public float bobSmoothSpeed = 10.0f;

        [Header("Interaction & Hiding")]
        public float hideTransitionSpeed = 5.0f;
        /// <summary>
        /// Exit step in world units along the body's current facing, which includes any yaw turned
        /// while hidden.
        /// </summary>
        public float exitForwardDistance = 1.0f;
        public float exitUpOffset = 0.25f;
        
        public float hidingLookXLimit = 40.0f; // Pitch limits
        public float hidingLookYLimit = 60.0f; // Yaw limits

        public bool IsHiding => _isHiding;

        private bool _isInputActive = true;

        private CharacterController _characterController;
        private StealthUI _stealthUI;
        private Vector3 _velocity;
        private float _rotationX = 0;
        /// <summary>
        /// Camera rest height in local space, read once in Start; the head bob oscillates around
        /// it.
        /// </summary>
        private float _defaultPosY;
        private float _timer;
        
        private bool _isHiding = false;
        private float _originalHeight;
        private Vector3 _originalCenter;
        private Vector3 _originalScale;
        private float _targetHeight;
        private Vector3 _targetCenter;
        private Vector3 _targetScale;
        
        // Hiding look state
        private float _hidingYaw = 0f;
        /// <summary>
        /// Body rotation taken from the spot on entry; hiding yaw is applied on top of it each
        /// frame rather than added to the transform.
        /// </summary>
        private Quaternion _hidingBaseRotation;

        private void Awake()
        {
            _characterController = GetComponent<CharacterController>();
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<Camera>();
            }
        }

        private void Start()
        {
            _stealthUI = Object.FindFirstObjectByType<StealthUI>();
            if (playerCamera != null)
            {
                _defaultPosY = playerCamera.transform.localPosition.y;
            }
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            // ExitHiding and the easing restore these standing values, so they must be captured
            // before any hiding happens.
            _originalHeight = _characterController.height;
            _originalCenter = _characterController.center;
            _originalScale = transform.localScale;
            _targetHeight = _originalHeight;
            _targetCenter = _originalCenter;
            _targetScale = _originalScale;
        }

        private void Update()
        {
            // Runs before the input check, so the capsule keeps easing even while a menu has input
            // turned off.
            HandleHidingState();

            // Menus that stop the player turn input off; look and movement wait until it is back.
            if (!_isInputActive) return;

            // While hidden only look runs, with no movement, gravity or head bob, so the body
            // stays where the spot placed it.
            if (_isHiding)
            {
                HandleLook();
                return;
            }

            HandleLook();
            HandleMovement();
            if (enableHeadBob) HandleHeadBob();
        }

        public void SetInputActive(bool active)
        {
            _isInputActive = active;
            if (active)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }

        public void EnterHiding(HidingSpot spot)
        {
            _isHiding = true;
            _targetHeight = spot.crouchHeight;
            // A centre at half height keeps the capsule bottom at the pivot: a crouch height of 1
            // gives a centre of 0.5.
            _targetCenter = new Vector3(0, _targetHeight / 2f, 0);
            // Scale follows the height ratio: a crouch height of 1 against a standing height of 2
            // halves the body scale.
            float scaleRatio = spot.crouchHeight / _originalHeight;
            _targetScale = _originalScale * scaleRatio;

            // The controller is off during the teleport so it cannot undo the direct changes to
            // position and rotation.
            _characterController.enabled = false;
            transform.position = spot.GetHidePosition();
            Quaternion hideRot = spot.GetHideRotation();
            transform.rotation = hideRot;
            
            // Reset independent look angles for hiding
            _rotationX = 0; // Pitch
            _hidingYaw = 0; // Yaw offset from base
            _hidingBaseRotation = hideRot;

            // Ensure camera local is neutral before hiding
            playerCamera.transform.localRotation = Quaternion.identity;
            _characterController.enabled = true;

            if (_stealthUI != null)
                _stealthUI.SetState(StealthState.Hidden);

            Debug.Log("[Hiding] Player Hidden.");
        }

        public void ExitHiding()
        {
            _isHiding = false;
            _targetHeight = _originalHeight;
            _targetCenter = _originalCenter;
            _targetScale = _originalScale;

            // Unlike entry, leaving snaps the shape back at once, so the full-height capsule is in
            // place before the step out.
            _characterController.enabled = false;
            _characterController.height = _originalHeight;
            _characterController.center = _originalCenter;
            transform.localScale = _originalScale;

            transform.position += (transform.forward * exitForwardDistance) + (Vector3.up * exitUpOffset);
            _characterController.enabled = true;

            if (_stealthUI != null)
                _stealthUI.SetState(StealthState.Visible);
        }

        private void HandleHidingState()
        {
            // Lerping by delta time times speed closes a share of the remaining gap each frame: at
            // speed 5 and 0.02 s per frame, it covers 10% of what is left.
            _characterController.height = Mathf.Lerp(_characterController.height, _targetHeight, Time.deltaTime * hideTransitionSpeed);
            _characterController.center = Vector3.Lerp(_characterController.center, _targetCenter, Time.deltaTime * hideTransitionSpeed);
            transform.localScale = Vector3.Lerp(transform.localScale, _targetScale, Time.deltaTime * hideTransitionSpeed);
        }

        private void HandleMovement()
        {
            // A small downward pull on the ground, instead of zero, keeps the controller pressed
            // against the surface between frames.
            if (_characterController.isGrounded && _velocity.y < 0) _velocity.y = -2f;
            
            Vector2 input = new Vector2(UnityEngine.Input.GetAxis("Horizontal"), UnityEngine.Input.GetAxis("Vertical"));
            float speed = moveSpeed;
            if (UnityEngine.Input.GetKey(KeyCode.LeftShift)) speed *= sprintMultiplier;

            Vector3 move = transform.right * input.x + transform.forward * input.y;
            // Stops diagonal movement from being faster: input (1, 1) has a length of about 1.41
            // and is scaled back to 1.
            if (move.magnitude > 1f) move.Normalize();
            // Horizontal movement and gravity are separate Move calls. Sprinting at the defaults
            // gives 4 times 1.5, which is 6 units per second.
            _characterController.Move(move * speed * Time.deltaTime);

            _velocity.y += gravity * Time.deltaTime;
            _characterController.Move(_velocity * Time.deltaTime);
        }

        private void HandleLook()
        {
            if (playerCamera == null) return;

            float mouseX = UnityEngine.Input.GetAxis("Mouse X") * mouseSensitivity;
            float mouseY = UnityEngine.Input.GetAxis("Mouse Y") * mouseSensitivity;

            _rotationX -= mouseY;

            if (_isHiding)
            {
                _rotationX = Mathf.Clamp(_rotationX, -hidingLookXLimit, hidingLookXLimit);
                _hidingYaw += mouseX;
                _hidingYaw = Mathf.Clamp(_hidingYaw, -hidingLookYLimit, hidingLookYLimit);
                
                playerCamera.transform.localRotation = Quaternion.Euler(_rotationX, 0, 0);
                // Yaw is rebuilt from the base rotation each frame, so it stays within 60 degrees
                // either side of the spot's facing at the defaults.
                transform.rotation = _hidingBaseRotation * Quaternion.Euler(0, _hidingYaw, 0);
            }
            else
            {
                _rotationX = Mathf.Clamp(_rotationX, -lookXLimit, lookXLimit);
                playerCamera.transform.localRotation = Quaternion.Euler(_rotationX, 0, 0);
                transform.Rotate(Vector3.up * mouseX);
            }
        }

        private void HandleHeadBob()
        {
            if (playerCamera == null) return;
            Vector3 moveDir = _characterController.velocity;
            moveDir.y = 0;
            // Bobs only while grounded and moving faster than 0.1 horizontally. At the defaults
            // the timer grows by 10 radians per second, so one cycle takes about 0.63 s.
            if (moveDir.magnitude > 0.1f && _characterController.isGrounded)
            {
                _timer += Time.deltaTime * bobFrequency;
                float posY = _defaultPosY + Mathf.Sin(_timer) * bobAmplitude;
                var localPos = playerCamera.transform.localPosition;
                localPos.y = posY;
                playerCamera.transform.localPosition = localPos;
            }
            else
            {
                // Resetting the timer makes the next bob start from the rest height while the
                // camera eases back.
                _timer = 0;
                var camPos = playerCamera.transform.localPosition;
                var target = new Vector3(camPos.x, _defaultPosY, camPos.z);
                playerCamera.transform.localPosition = Vector3.Lerp(camPos, target, Time.deltaTime * bobSmoothSpeed);
            }
        }

        private void OnTriggerEnter(UnityEngine.Collider other)
        {
            if (other.CompareTag("Enemy"))
            {
                GameManager.Instance.Loose();
            }
        }
    }
}
