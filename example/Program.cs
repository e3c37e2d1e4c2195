using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Starts the game as Unity would: loads the boot scene, runs frames until the boot ends in the
    /// lobby or stops on a popup, and prints what the player sees.
    /// </summary>
    public static class Program
    {
        private const int MaxFrames = 4000;

        public static int Main()
        {
            UnityHost.RegisterScene(BootScene.Name, BootScene.Build);
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
            string shown = null;
            BootScene.ProgressLabel.Shown += progress => Console.WriteLine(shown = progress);
            SceneManager.LoadScene(BootScene.Name);

            string popup = null;
            bool ended = UnityHost.RunUntil(() =>
            {
                string progress = Progress();
                if (progress != null && progress != shown)
                {
                    Console.WriteLine(progress);
                    shown = progress;
                }
                popup = ShownPopup();
                return popup != null || SceneManager.GetActiveScene().name == "Lobby";
            }, MaxFrames);

            if (popup != null)
            {
                Console.WriteLine("Popup shown: " + popup);
            }
            else if (!ended)
            {
                Console.WriteLine("The boot did not end within " + MaxFrames + " frames.");
                return 1;
            }
            return 0;
        }

        private static string Progress()
        {
            if (BootScene.ProgressBar == null || BootScene.ProgressBar.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text == "")
            {
                return null;
            }
            var fill = BootScene.ProgressBar.GetComponent<UnityEngine.UI.Image>();
            var label = BootScene.ProgressBar.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
            return string.Format("{0} {1:0%}", label == null ? "" : label.text, fill.fillAmount);
        }

        private static string ShownPopup()
        {
            foreach (var pair in BootScene.PopupsByField)
            {
                if (pair.Value != null && pair.Value.IsShown)
                {
                    return pair.Key.TrimStart('_');
                }
            }
            return null;
        }
    }
}
