using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Player
{
    /// <summary>
    /// The lines a person types: each clicks, sets, types into or chooses a control of a shown
    /// screen or object (View.field, or View#2.field for the second shown one), presses a key or
    /// runs frames.
    /// </summary>
    public static class Commands
    {
        public const string Help =
            "click View.field | on View.field | off View.field | type View.field text | choose View.field index | " +
            "key KeyCode | wait seconds | show | quit";

        /// <summary>Runs one line; the frames it needs to take effect are the caller's.</summary>
        public static void Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            switch (parts[0])
            {
                case "click": Control<Button>(parts).onClick.Invoke(); break;
                case "on": Control<Toggle>(parts).isOn = true; break;
                case "off": Control<Toggle>(parts).isOn = false; break;
                case "type": Type(parts); break;
                case "choose": Choose(parts); break;
                case "key": PressKey(parts); break;
                case "wait": Host.Frames((int)(float.Parse(parts[1], CultureInfo.InvariantCulture) / Host.FrameDuration)); break;
                case "show": ConsoleView.PrintIfChanged(true); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("? " + Help); break;
            }
        }

        private static void Type(string[] parts)
        {
            var text = parts.Length > 2 ? parts[2] : string.Empty;
            var control = Control<Component>(parts);
            if (control is TMP_InputField tmp) tmp.text = text;
            else ((InputField)control).text = text;
        }

        private static void Choose(string[] parts)
        {
            var index = int.Parse(parts[2], CultureInfo.InvariantCulture);
            var control = Control<Component>(parts);
            if (control is TMP_Dropdown tmp) tmp.value = index;
            else ((Dropdown)control).value = index;
        }

        private static void PressKey(string[] parts)
        {
            var key = Enum.Parse<KeyCode>(parts[1], true);
            Input.PressKey(key);
            Host.Frame();
            Input.ReleaseKey(key);
        }

        private static T Control<T>(string[] parts) where T : Component
        {
            var path = parts[1].Split('.', 2);
            var name = path[0].Split('#');
            var index = name.Length > 1 ? int.Parse(name[1], CultureInfo.InvariantCulture) - 1 : 0;
            var view = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(m => m.GetType().Name == name[0])
                .ElementAtOrDefault(index);
            if (view == null) throw new ArgumentException($"nothing shown is called {path[0]}");
            var field = ConsoleView.Fields(view.GetType()).FirstOrDefault(f => f.Name == path[1]);
            if (field == null) throw new ArgumentException($"{name[0]} has no {path[1]}");
            return (T)field.GetValue(view);
        }
    }
}
