// A stand-in for the Unity engine's Input System: PlayerInput and its actions.
// InputAction.Press and Release are the stand-in's own: the host calls them for typed input.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions = new InputActionAsset();
    }

    public class InputActionAsset
    {
        private readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        public InputAction this[string name]
        {
            get
            {
                if (!actions.TryGetValue(name, out InputAction action)) actions[name] = action = new InputAction();
                return action;
            }
        }
    }

    public class InputAction
    {
        // The actions of a PlayerInput start enabled, as its default map does.
        private bool enabled = true;
        private object value;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public struct CallbackContext { }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public TValue ReadValue<TValue>() where TValue : struct => value is TValue held ? held : default;

        public void Press(object value = null)
        {
            this.value = value;
            if (enabled) Invoke(performed);
        }

        public void Release()
        {
            value = null;
            if (enabled) Invoke(canceled);
        }

        private static void Invoke(Action<CallbackContext> callbacks)
        {
            try { callbacks?.Invoke(default); }
            catch (Exception e) { Debug.Log("Exception in an input callback: " + e); }
        }
    }
}
