using UnityEngine.InputSystem;

namespace TwentyTwentyFive.TwentyTwentyFive
{
    /// <summary>
    /// The project's input actions in the shape Unity's Input System generates them: a Player map
    /// with Move, Interact and Exit. Each instance has its own actions.
    /// </summary>
    public class PlayerInputActions
    {
        private readonly InputActionMap m_Player = new InputActionMap("Player");
        private readonly InputAction m_Player_Move;
        private readonly InputAction m_Player_Interact;
        private readonly InputAction m_Player_Exit;

        public PlayerInputActions()
        {
            m_Player_Move = m_Player.AddAction("Move", InputActionType.Value);
            // WASD and the arrows are two separate composites on the same action, so either set
            // moves; the stick is a third binding of Move.
            m_Player_Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            m_Player_Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/upArrow")
                .With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/leftArrow")
                .With("Right", "<Keyboard>/rightArrow");
            m_Player_Move.AddBinding("<Gamepad>/leftStick");

            m_Player_Interact = m_Player.AddAction("Interact", InputActionType.Button, "<Keyboard>/r");
            m_Player_Interact.AddBinding("<Gamepad>/buttonNorth");

            m_Player_Exit = m_Player.AddAction("Exit", InputActionType.Button, "<Keyboard>/escape");
            m_Player_Exit.AddBinding("<Gamepad>/start");
        }

        /// <summary>
        /// A new wrapper on each call, but it only points back at this instance, so its actions and
        /// Enable reach the same map.
        /// </summary>
        public PlayerActions Player => new PlayerActions(this);

        public struct PlayerActions
        {
            private readonly PlayerInputActions m_Wrapper;

            public PlayerActions(PlayerInputActions wrapper)
            {
                m_Wrapper = wrapper;
            }

            public InputAction Move => m_Wrapper.m_Player_Move;
            public InputAction Interact => m_Wrapper.m_Player_Interact;
            public InputAction Exit => m_Wrapper.m_Player_Exit;

            /// <summary>
            /// Enables all three actions together; each PlayerInputActions has its own map, so
            /// another instance stays off.
            /// </summary>
            public void Enable() => m_Wrapper.m_Player.Enable();
            public void Disable() => m_Wrapper.m_Player.Disable();
        }
    }
}
