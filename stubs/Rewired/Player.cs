// Stand-in for Rewired's Player: action values by id or name, settable by tests and the host; a frame sees what was set before it began.
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private readonly ActionState[] _actions = new ActionState[ReInput.ActionNames.Length];

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper();
            ResetState();
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        internal void ResetState()
        {
            for (int i = 0; i < _actions.Length; i++)
            {
                _actions[i] = new ActionState();
            }
            foreach (ControllerType type in ControllerMaps.DefaultTypes)
            {
                controllers.maps.LoadDefaultMaps(type);
            }
        }

        public float GetAxis(int actionId)
        {
            return Action(actionId)?.Value ?? 0f;
        }

        public float GetAxis(string actionName)
        {
            return GetAxis(ReInput.ActionId(actionName));
        }

        /// <summary>
        /// This stub returns the same value as GetAxis. In Rewired, the raw value skips the input
        /// behavior processing, such as sensitivity, that GetAxis applies.
        /// </summary>
        public float GetAxisRaw(int actionId)
        {
            return GetAxis(actionId);
        }

        public float GetAxisRaw(string actionName)
        {
            return GetAxis(actionName);
        }

        public bool GetButton(int actionId)
        {
            return GetAxis(actionId) != 0f;
        }

        public bool GetButton(string actionName)
        {
            return GetButton(ReInput.ActionId(actionName));
        }

        public bool GetButtonDown(int actionId)
        {
            ActionState action = Action(actionId);
            return action != null && action.Value != 0f && action.Previous == 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            return GetButtonDown(ReInput.ActionId(actionName));
        }

        public bool GetButtonUp(int actionId)
        {
            ActionState action = Action(actionId);
            return action != null && action.Value == 0f && action.Previous != 0f;
        }

        public bool GetButtonUp(string actionName)
        {
            return GetButtonUp(ReInput.ActionId(actionName));
        }

        /// <summary>The host's side (a device moved): frames that begin after this call see the value.</summary>
        public void SetAxis(int actionId, float value)
        {
            // Rewired's Player has no setter like this; its action values come only from
            // controllers. This stub lets the host write a value directly.
            Action(actionId)?.Set(value);
        }

        public void SetAxis(string actionName, float value)
        {
            SetAxis(ReInput.ActionId(actionName), value);
        }

        /// <summary>The host's side (a button held or let go); ButtonDown/ButtonUp hold for the first frame that sees the change.</summary>
        public void SetButton(int actionId, bool pressed)
        {
            SetAxis(actionId, pressed ? 1f : 0f);
        }

        public void SetButton(string actionName, bool pressed)
        {
            SetButton(ReInput.ActionId(actionName), pressed);
        }

        private ActionState Action(int actionId)
        {
            if (actionId < 0 || actionId >= _actions.Length)
            {
                if (actionId >= _actions.Length)
                {
                    Debug.LogError("Rewired: No Action exists with id " + actionId + ".");
                }
                return null;
            }
            ActionState action = _actions[actionId];
            action.Sample();
            return action;
        }

        /// <summary>Input is read once at the start of each frame, as Rewired does: Value is this frame's, Previous the last frame's.</summary>
        private sealed class ActionState
        {
            private float _raw;
            private int _frame = -1;

            public float Value { get; private set; }
            public float Previous { get; private set; }

            public void Sample()
            {
                int frame = Time.frameCount;
                if (frame != _frame)
                {
                    Previous = frame - 1 == _frame ? Value : _raw;
                    Value = _raw;
                    _frame = frame;
                }
            }

            public void Set(float value)
            {
                Sample();
                _raw = value;
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            public ControllerMaps maps { get; } = new ControllerMaps();
        }
    }
}
