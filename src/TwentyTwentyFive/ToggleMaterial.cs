/*
 * Shows one of two objects depending on whether a gamepad or the keyboard was used most recently,
 * and switches only when the input type changes.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace TwentyTwentyFive.TwentyTwentyFive
{
    public class ToggleMaterial : MonoBehaviour
    {
        public GameObject gamepadObject;
        public GameObject nonGamepadMaterial;
        
        private PlayerInputActions _inputActions;
        private bool _isGamepadActive;

        private void Awake()
        {
            _inputActions = new PlayerInputActions();
        }

        private void OnEnable()
        {
            _inputActions.Player.Enable();
        }

        private void OnDisable()
        {
            _inputActions.Player.Disable();
        }
        
        private void Update()
        {
            // Check for the current input type
            if (Gamepad.current != null && Gamepad.current.wasUpdatedThisFrame && !_isGamepadActive)
            {
                // The gamepad is checked first, so it wins if both devices update in the same
                // frame; the flag makes UpdateMaterial run only on a change.
                _isGamepadActive = true;
                UpdateMaterial();
            }
            else if (Keyboard.current != null && Keyboard.current.wasUpdatedThisFrame && _isGamepadActive)
            {
                _isGamepadActive = false;
                UpdateMaterial();
            }
        }
        
        private void UpdateMaterial()
        {
            // Because _isGamepadActive starts false, both objects keep their scene state until the
            // first gamepad input.
            gamepadObject.SetActive(_isGamepadActive);
            nonGamepadMaterial.SetActive(!_isGamepadActive);
        }
    }
}
