// Stand-in for UnityEngine's TouchScreenKeyboard on a desktop player: Open hands back a keyboard object, but none is ever shown.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible,
            Done,
            Canceled,
            LostFocus
        }

        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        /// <summary>Never true: a desktop player has no on-screen keyboard.</summary>
        public static bool visible
        {
            get { return false; }
        }

        /// <summary>The keyboard keeps the text it was given and its first status, since nobody can type into it or close it.</summary>
        public string text { get; set; }

        public Status status { get; private set; } = Status.Visible;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            return new TouchScreenKeyboard(text ?? "");
        }
    }
}
