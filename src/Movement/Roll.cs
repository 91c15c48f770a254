/*
 * Moves a box-shaped player by tipping it 90 degrees over one of its bottom edges, with a
 * BoardManager approving each move and being told of each finished position. Input actions are
 * created in Awake, subscribed in OnEnable and released in OnDisable. OnMove stores the latest
 * direction, and Update polls it every frame. Update picks a pivot edge from the half extents,
 * previews the end pose with SimulateMovement, and asks the board whether the move is allowed. If
 * it is, Update swaps the stored extents and starts DoRotation, which blocks further moves until
 * it snaps to the end pose, adds to the score and reports to the board.
 */
using System.Collections;
using CS.AudioToolkit;
using TwentyTwentyFive.TwentyTwentyFive;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TwentyTwentyFive.Movement
{
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(PlayerScoreManager))]
    public class Roll : MonoBehaviour
    {
        /// <summary>
        /// Degrees per second used by DoRotation, so at 300 a 90 degree roll lasts about 0.3
        /// seconds.
        /// </summary>
        [SerializeField] private int speed = 300;
        public BoardManager boardManager;
        /// <summary>
        /// True while DoRotation runs; Update returns early meanwhile, so only one roll animates at
        /// a time.
        /// </summary>
        private bool _rotating;
        /// <summary>
        /// World-axis extents of the box, swapped on every roll; it starts at zero, which the
        /// scaling method treats as having no previous size.
        /// </summary>
        private Vector3 _size = Vector3.zero;
        private Vector3 _center = Vector3.zero;
        /// <summary>
        /// Half of _size, kept in step with it; used to find the pivot edge relative to
        /// transform.position.
        /// </summary>
        private Vector3 _offsets;
        public PlayerScoreManager playerScoreManager;
        [SerializeField] private BoxCollider boxCollider;
        private PlayerInputActions _playerControls;
        private InputAction move;
        private Vector2 moveInput;
        private InputAction interact;
        private InputAction exit;

        private void Awake()
        {
            // Created here because OnEnable runs after Awake and reads actions from this instance.
            _playerControls = new PlayerInputActions();
        }

        private void Start()
        {
            // Needs boxCollider and boardManager already assigned, since it reads the collider
            // size and reports the starting cell to the board.
            InitializeBasedOnPreconfiguredBoxCollider();
            playerScoreManager = GetComponent<PlayerScoreManager>();
        }

        private void OnEnable()
        {
            move = _playerControls.Player.Move;
            move.Enable();
            move.performed += OnMove;
            // Subscribing to canceled delivers a zero vector on release, which clears moveInput so
            // Update stops repeating the roll.
            move.canceled += OnMove;
            interact = _playerControls.Player.Interact;
            interact.Enable();
            interact.started += OnResetLevel;

            exit = _playerControls.Player.Exit;
            exit.Enable();
            exit.started += ExitToMenu;

        }

        private void ExitToMenu(InputAction.CallbackContext context)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        private void OnDisable()
        {
            // Mirrors OnEnable so the handlers do not pile up if the component is enabled again.
            move.performed -= OnMove;
            move.canceled -= OnMove;
            move.Disable();
            interact.started -= OnResetLevel;
            interact.Disable();
            exit.started -= ExitToMenu;
            exit.Disable();
        }

        public void InitializeBasedOnPreconfiguredBoxCollider()
        {
            _size = boxCollider.size;
            // For example, a collider size of (1,2,1) gives offsets of (0.5,1,0.5).
            _offsets = _size / 2;
            boardManager.PlayerHasMoved(transform.position, _size, true, gameObject);
        }

        public void InitializeWithScalingThatDidNotFullyWorkDuringTheGameJamSadFace(Vector3 newSize)
        {
            // For example, with _size (1,1,1), newSize (1,2,1) and _center zero, delta is (0,1,0),
            // normalizedDelta is (0,0.5,0), and _center becomes (0,0.5,0).
            var delta = _size == Vector3.zero ? Vector3.zero : newSize - _size;

            _size = newSize;
            _offsets = _size * 0.5f;
            boxCollider.size = newSize;

            var normalizedDelta = delta * 0.5f;
            
            _center += normalizedDelta;
            PivotTo(transform.position + _center);
            transform.position -= _center - normalizedDelta;
            
            boardManager.PlayerHasMoved(transform.position, _size, true, gameObject);
        }

        /// <summary>
        /// Moves the transform to position and shifts each child not tagged GameController by the
        /// opposite amount, so those children keep their world place while the pivot changes.
        /// </summary>
        private void PivotTo(Vector3 position)
        {
            var delta = transform.position - position;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.CompareTag("GameController"))
                {
                    child.transform.position += delta;
                }
            }

            transform.position = position;
        }
        
        private void OnResetLevel(InputAction.CallbackContext context)
        {
            // Saves the score before reloading the active scene by its build index.
            playerScoreManager.SavePlayerScore();
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        private void OnMove(InputAction.CallbackContext context)
        {
            // The value is stored before the zero check, so a release still resets moveInput.
            moveInput = move.ReadValue<Vector2>();

            if (moveInput == Vector2.zero)
            {
                return;
            }

            // Non-gamepad input keeps the raw vector; only gamepad input is rotated below.
            if (context.control.device is not Gamepad)
            {
                return;
            }

            const float gamepadTileDegreeDistort = 45f;
            // Rotates the vector by -45 degrees. For example, stick up (0,1) becomes about
            // (0.707,0.707); both parts pass 0.5, and Update tests x first, so it rolls Right.
            var angle = -gamepadTileDegreeDistort * Mathf.Deg2Rad;
            moveInput = new Vector2(
                moveInput.x * Mathf.Cos(angle) - moveInput.y * Mathf.Sin(angle),
                moveInput.x * Mathf.Sin(angle) + moveInput.y * Mathf.Cos(angle));
        }

        private void Update()
        {
            if (_rotating)
            {
                return;
            }

            var pos = transform.position;
            
            // Right
            if (moveInput.x > 0.5f)
            {
                // The pivot is the bottom edge on the +z side. Rolling about the X axis swaps the
                // y and z extents, so (1,2,1) becomes (1,1,2).
                Vector3 calculatedPos = new Vector3(pos.x, pos.y - _offsets.y, pos.z + _offsets.z);
                Vector3 calculatedSize = new Vector3(_size.x, _size.z, _size.y);

                // SimulateMovement restores the transform, so only the end position is taken from
                // it.
                Vector3 next = SimulateMovement(transform, calculatedPos, Vector3.right, 90f, out _);
                

                if (!boardManager.CanMoveInDirection(pos, next, calculatedSize))
                {
                    // On refusal nothing changes; while the input is held, the same move is tried
                    // again next frame.
                    return;
                }

                // Offsets and size are updated before the coroutine starts, so PlayerHasMoved at
                // its end receives the new extents.
                _offsets = HorizontalOffsetTranslation(_offsets);
                _size = calculatedSize;
                StartCoroutine(DoRotation(calculatedPos, Vector3.right, 90f));
                return;
            }
            // Left
            if (moveInput.x < -0.5f)
            {
                Vector3 calculatedPos = new Vector3(pos.x, pos.y - _offsets.y, pos.z - _offsets.z);
                Vector3 calculatedSize = new Vector3(_size.x, _size.z, _size.y);
                
                Vector3 next = SimulateMovement(transform, calculatedPos, -Vector3.right, 90f, out _);
                
                if (!boardManager.CanMoveInDirection(pos, next, calculatedSize))
                {
                    return;
                }
                
                _offsets = HorizontalOffsetTranslation(_offsets);
                _size = calculatedSize;
                StartCoroutine(DoRotation(calculatedPos, -Vector3.right, 90f));
                return;
            }
            // Down
            if (moveInput.y < -0.5f)
            {
                // The pivot is the bottom edge on the +x side. Rolling about the Z axis swaps the
                // x and y extents.
                Vector3 calculatedPos = new Vector3(pos.x + _offsets.x, pos.y - _offsets.y, pos.z);
                Vector3 calculatedSize = new Vector3(_size.y, _size.x, _size.z);
                
                Vector3 next = SimulateMovement(transform, calculatedPos, -Vector3.forward, 90f, out _);
                
                if (!boardManager.CanMoveInDirection(pos, next, calculatedSize))
                {
                    return;
                }
                
                _offsets = VerticalOffsetTranslation(_offsets);
                _size = calculatedSize;
                StartCoroutine(DoRotation(calculatedPos, -Vector3.forward, 90f));
                return;
            }
            // Up
            if (moveInput.y > 0.5f)
            {
                Vector3 calculatedPos = new Vector3(pos.x - _offsets.x, pos.y - _offsets.y, pos.z);
                Vector3 calculatedSize = new Vector3(_size.y, _size.x, _size.z);
                
                Vector3 next = SimulateMovement(transform, calculatedPos, Vector3.forward, 90f, out _);
                
                if (!boardManager.CanMoveInDirection(pos, next, calculatedSize))
                {
                    return;
                }
                
                _offsets = VerticalOffsetTranslation(_offsets);
                _size = calculatedSize;
                StartCoroutine(DoRotation(calculatedPos, Vector3.forward, 90f));
                return;
            }
        }

        /// <summary>
        /// Rolling about X swaps the y and z half extents.
        /// </summary>
        private static Vector3 HorizontalOffsetTranslation(Vector3 initialOffsets)
        {
            return new Vector3(initialOffsets.x, initialOffsets.z, initialOffsets.y);
        }
        
        /// <summary>
        /// Rolling about Z swaps the x and y half extents.
        /// </summary>
        private static Vector3 VerticalOffsetTranslation(Vector3 initialOffsets)
        {
            return new Vector3(initialOffsets.y, initialOffsets.x, initialOffsets.z);
        }

        private IEnumerator DoRotation(Vector3 pos, Vector3 axis, float degrees)
        {
            _rotating = true;
            var t = transform;

            // The exact end pose is computed up front, because the frame steps below can overshoot
            // the target angle.
            var endPosition = SimulateMovement(t, pos, axis, degrees, out var endRotation);

            AudioController.Play("Movement");

            float rotatedDegrees = 0F;
            while (rotatedDegrees < degrees)
            {
                // Yields first, so the turn starts on the next frame.
                yield return null;
                t.RotateAround(pos, axis, Time.deltaTime * speed);
                rotatedDegrees += Time.deltaTime * speed;
            }

            // Snapping removes any overshoot from the last step.
            t.rotation = endRotation;
            t.position = endPosition;
            
            // Each completed roll counts as one move.
            playerScoreManager.CurrentPlayerScore++;
            boardManager.PlayerHasMoved(endPosition, _size, true, gameObject);
            _rotating = false;
        }

        /// <summary>
        /// Rotates the real transform, records the result, and restores the original rotation and
        /// position within the same call, so no frame shows the trial pose.
        /// </summary>
        private static Vector3 SimulateMovement(Transform t, Vector3 pos, Vector3 axis, float degrees, out Quaternion endRotation)
        {
            // save initial pos & rot
            var initialRotation = t.rotation;
            var initialPosition = t.position;
            
            // move due to rotation
            t.RotateAround(pos, axis, degrees);
            endRotation = t.rotation;
            var endPosition = t.position;
            
            // reset pos & rot
            t.rotation = initialRotation;
            t.position = initialPosition;
            
            return endPosition;
        }
    }
}
