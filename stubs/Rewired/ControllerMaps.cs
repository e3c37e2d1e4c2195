// Stand-in for Rewired's controller types and a player's controller maps (which element of a device drives which action).
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public sealed class ControllerMaps
    {
        internal static readonly ControllerType[] DefaultTypes = { ControllerType.Keyboard, ControllerType.Mouse, ControllerType.Joystick };

        /// <summary>The default layouts: "element=Action" with + or - for the axis side.</summary>
        private static readonly Dictionary<ControllerType, string> s_defaults = new Dictionary<ControllerType, string>
        {
            { ControllerType.Keyboard, "W=Vertical+|S=Vertical-|D=Horizontal+|A=Horizontal-|Space=Jump+|R=Reload+|V=Toggle1stPerson+|Q=Unlock+|I=Inventory+|P=Shop+|Return=Submit+|Escape=Cancel+|Backspace=Clear+|Left Alt=ReleaseMouse+|E=EmoteWheel+|F1=ToggleUI+" },
            { ControllerType.Mouse, "Left Mouse Button=Fire+|Mouse Horizontal=CameraHorizontal+|Mouse Vertical=CameraVertical+|Mouse Wheel=Zoom+" },
            { ControllerType.Joystick, "Left Stick X=Horizontal+|Left Stick Y=Vertical+|Right Stick X=CameraHorizontal+|Right Stick Y=CameraVertical+|Right Trigger=Fire+|Left Trigger=Zoom+|Action Bottom Row 1=Jump+|Action Bottom Row 2=Cancel+|Action Top Row 1=Reload+|Action Top Row 2=Toggle1stPerson+|Right Shoulder=Unlock+|Start=Submit+|Back=ToggleUI+|D-Pad Up=EmoteWheel+" }
        };

        private readonly Dictionary<ControllerType, List<ActionElementMap>> _maps = new Dictionary<ControllerType, List<ActionElementMap>>();

        internal ControllerMaps()
        {
        }

        internal IEnumerable<ControllerType> Types
        {
            get { return _maps.Keys; }
        }

        /// <summary>
        /// In this stub, the defaults come from the fixed layouts above, and a type with no layout,
        /// such as Custom, gets an empty map. Rewired loads the default maps set up in its Input
        /// Manager data.
        /// </summary>
        public void LoadDefaultMaps(ControllerType controllerType)
        {
            string layout;
            _maps[controllerType] = !s_defaults.TryGetValue(controllerType, out layout) ? new List<ActionElementMap>()
                : layout.Split('|').Select(ActionElementMap.Parse).ToList();
        }

        internal List<ActionElementMap> Get(ControllerType controllerType)
        {
            List<ActionElementMap> map;
            return _maps.TryGetValue(controllerType, out map) ? map : new List<ActionElementMap>();
        }

        internal void Set(ControllerType controllerType, List<ActionElementMap> map)
        {
            _maps[controllerType] = map;
        }
    }

    internal sealed class ActionElementMap
    {
        public string elementIdentifierName;
        public int actionId;
        /// <summary>
        /// Here this is an int, +1 or -1, taken from the trailing sign of the binding. Rewired's
        /// axisContribution is a Pole value.
        /// </summary>
        public int axisContribution;

        public static ActionElementMap Parse(string binding)
        {
            string[] parts = binding.Split('=');
            string action = parts[1].Substring(0, parts[1].Length - 1);
            return new ActionElementMap
            {
                elementIdentifierName = parts[0],
                actionId = ReInput.ActionId(action),
                axisContribution = parts[1].EndsWith("-") ? -1 : 1
            };
        }
    }
}
