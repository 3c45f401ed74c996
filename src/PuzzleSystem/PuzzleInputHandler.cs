/*
 * Lets the player pick up, carry and place puzzle pieces using a sphere cast from the screen
 * center and the F key. Each frame, Update first finds the nearest unsnapped piece in reach and
 * outlines it. While a piece is held, it then finds the nearest slot that accepts it and
 * highlights that slot. Next it handles F, and finally it moves the held piece toward a point in
 * front of the camera. F grabs the outlined piece, or releases the held one into the hovered slot,
 * or lets it fall when no slot accepts it.
 */
using UnityEngine;

namespace PuzzleSystem
{
    public class PuzzleInputHandler : MonoBehaviour
    {


        [Header("Distance Settings")]
        [Tooltip("Max distance to pick up an object")]
        public float grabDistance = 3f;

        [Tooltip("Max distance to detect a snap slot while holding")]
        public float snapDistance = 3f;

        [Tooltip("Distance from camera where the held object will be positioned")]
        public float holdDistance = 2f;

        [Header("Interaction Settings")]
        public LayerMask interactableLayer;
        public LayerMask slotLayer;

        [Header("Raycast Settings")]
        [Tooltip("Radio del sphere cast para agarrar (más grande = más fácil de agarrar)")]
        public float grabRadius = 0.3f;

        [Tooltip("Radio del sphere cast para slots (más grande = más fácil de snapear)")]
        public float snapRadius = 0.2f;

        private PuzzlePiece heldPiece;
        private PuzzlePiece reachablePiece;
        private UnityEngine.Camera mainCamera;
        private PuzzleSlot hoveredSlot;

        private void Start()
        {
            // Camera.main is cached once, so a main camera must exist at Start. All casts and the
            // carry point use the center of this camera's view.
            mainCamera = UnityEngine.Camera.main;
        }

        private void Update()
        {
            // Reachability runs before input, so TryGrab acts on the piece outlined in this same
            // frame.
            HandleReachability();
            HandleHover();
            HandleInput();

            if (heldPiece != null)
            {
                MoveHeldPiece();
            }
        }

        private void HandleInput()
        {
            // Tecla F para agarrar/soltar
            if (Input.GetKeyDown(KeyCode.F))
            {
                if (heldPiece == null)
                {
                    TryGrab();
                }
                else
                {
                    TryRelease();
                }
            }
        }

        private void HandleReachability()
        {
            Ray ray = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
            PuzzlePiece closest = null;

            // Use SphereCast instead of Raycast for more forgiving detection
            RaycastHit[] hits = Physics.SphereCastAll(ray, grabRadius, grabDistance, interactableLayer);

            if (hits.Length > 0)
            {
                float closestDist = float.MaxValue;

                foreach (var hit in hits)
                {
                    PuzzlePiece piece = hit.collider.GetComponent<PuzzlePiece>();
                    
                    // Snapped pieces are skipped, so a piece already sitting in a slot is never
                    // outlined or grabbed through this cast.
                    if (piece != null && !piece.IsSnapped && hit.distance < closestDist)
                    {
                        closestDist = hit.distance;
                        closest = piece;
                    }
                }
            }

            // The outline changes only when the target changes. The held piece is excluded on both
            // sides, so carrying it never toggles its outline.
            if (closest != reachablePiece)
            {
                if (reachablePiece != null && reachablePiece != heldPiece)
                {
                    reachablePiece.SetOutlineActive(false);
                }

                reachablePiece = closest;

                if (reachablePiece != null && reachablePiece != heldPiece)
                {
                    reachablePiece.SetOutlineActive(true);
                }
            }
        }

        private void HandleHover()
        {
            if (heldPiece != null)
            {
                // Use SphereCast for slots as well for more tolerance
                Ray ray = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
                // Only slots that accept the held piece compete, and the nearest hit along the
                // cast wins. For example, accepting slots hit at 1.2 and 2.5 give the one at 1.2.
                RaycastHit[] hits = Physics.SphereCastAll(ray, snapRadius, snapDistance, slotLayer);
                PuzzleSlot foundSlot = null;

                float closestDist = float.MaxValue;

                foreach (var hit in hits)
                {
                    PuzzleSlot slot = hit.collider.GetComponent<PuzzleSlot>();
                    
                    if (slot != null && slot.CanSnap(heldPiece) && hit.distance < closestDist)
                    {
                        closestDist = hit.distance;
                        foundSlot = slot;
                    }
                }

                // Highlights switch only when the chosen slot changes, and the old slot is cleared
                // before the new one is lit.
                if (foundSlot != hoveredSlot)
                {
                    if (hoveredSlot != null) hoveredSlot.SetHoverState(false, heldPiece);
                    
                    hoveredSlot = foundSlot;
                    if (hoveredSlot != null) hoveredSlot.SetHoverState(true, heldPiece);
                }
            }
        }

        private void TryGrab()
        {
            if (reachablePiece != null)
            {
                heldPiece = reachablePiece;

                // SAFETY: If we are re-grabbing it, or it was momentarily responding to a slot, tell the slot to eject it!
                PuzzleSlot previousSlot = heldPiece.GetComponentInParent<PuzzleSlot>();
                // GetComponentInParent also checks the piece's own object and then walks up the
                // hierarchy. A piece still parented under a slot is therefore removed from it, and
                // that slot's controller is notified.
                if (previousSlot != null)
                {
                    previousSlot.EjectPiece();
                }

                // Ejecting first clears the snapped flag, so OnGrab then goes ahead and turns
                // gravity off.
                heldPiece.OnGrab();
            }
        }

        private void TryRelease()
        {
            if (heldPiece == null) return;

            // Priority: Hovering over a slot
            if (hoveredSlot != null && hoveredSlot.CanSnap(heldPiece))
            {
                // Snapping parents the piece under the slot and notifies the controller. The
                // highlight is then turned off and the hover reference cleared, so the next hold
                // starts with no slot chosen.
                hoveredSlot.SnapPiece(heldPiece);
                hoveredSlot.SetHoverState(false, heldPiece);
                hoveredSlot = null;
            }
            else
            {
                // With no accepting slot hovered, the piece gets its physics back and drops from
                // where it was carried.
                heldPiece.OnRelease();
            }

            heldPiece = null;
        }

        private void MoveHeldPiece()
        {
            // Simple positioning in front of camera
            Ray ray = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
            // The target sits holdDistance along the view ray, 2 units ahead by default.
            Vector3 targetPos = ray.origin + (ray.direction * holdDistance);

            // Simple lerp for smoothness
            heldPiece.transform.position = Vector3.Lerp(heldPiece.transform.position, targetPos, Time.deltaTime * 10f);
            // A lerp factor of deltaTime * 10 closes about a sixth of the remaining gap per frame
            // at 60 fps (10/60), so the piece trails smoothly. Rotation eases toward world
            // identity, not toward the camera's rotation.
            heldPiece.transform.rotation = Quaternion.Lerp(heldPiece.transform.rotation, Quaternion.identity, Time.deltaTime * 10f);
        }
    }
}
