using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using PrinoNo.AssFramework.App.Screens;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Player
{
    /// <summary>
    /// What a person would see: the screens and popups that are shown, with their texts and
    /// controls, printed when it changes.
    /// </summary>
    public static class ConsoleView
    {
        private static string _last = string.Empty;

        public static void PrintIfChanged(bool force = false)
        {
            var view = Describe();
            if (!force && view == _last) return;
            _last = view;
            System.Console.WriteLine(view);
        }

        /// <summary>The shown screens and popups, the ones a command can name.</summary>
        public static IEnumerable<MonoBehaviour> Shown() =>
            Object.FindObjectsOfType<MonoBehaviour>()
                .Where(m => m is BaseScreen || m is BaseSubview)
                .Where(m => m.gameObject.activeInHierarchy);

        private static string Describe()
        {
            var text = new StringBuilder();
            foreach (var view in Shown().Where(v => v is BaseScreen || v is BasePopupSubview))
            {
                text.AppendLine($"[{(view is BaseScreen ? "screen" : "popup")}] {view.GetType().Name}");
                foreach (var line in Controls(view))
                    text.AppendLine("    " + line);
                foreach (var item in Items(view))
                {
                    var controls = Controls(item.item).ToList();
                    if (controls.Count > 0)
                        text.AppendLine($"    {item.name}: {string.Join(", ", controls)}");
                }
            }
            return text.Length == 0 ? "[nothing shown]" : text.ToString().TrimEnd();
        }

        /// <summary>The game's own components shown inside a view, such as list items, named as commands name them.</summary>
        private static IEnumerable<(string name, MonoBehaviour item)> Items(MonoBehaviour view)
        {
            var counts = new Dictionary<System.Type, int>();
            var gameAssembly = typeof(BaseSubview).Assembly;
            foreach (var item in view.GetComponentsInChildren<MonoBehaviour>())
            {
                var type = item.GetType();
                if (item == view || type.Assembly != gameAssembly || item is BaseSubview || item is BaseScreen || item is BaseTextLocalizer) continue;
                var index = Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.GetType() == type).ToList().IndexOf(item) + 1;
                yield return ($"{type.Name}#{index}", item);
            }
        }

        private static IEnumerable<string> Controls(MonoBehaviour view)
        {
            foreach (var field in Fields(view.GetType()))
            {
                var value = field.GetValue(view) as Component;
                if (value == null || !value.gameObject.activeInHierarchy) continue;
                var name = field.Name;
                switch (value)
                {
                    case TMP_InputField input: yield return $"{name}: [{input.text}]"; break;
                    case InputField input: yield return $"{name}: [{input.text}]"; break;
                    case TMP_Dropdown dropdown: yield return $"{name}: <{Option(dropdown)}> of {string.Join(", ", dropdown.options.Select(o => o.text))}"; break;
                    case Toggle toggle: yield return $"{name}: ({(toggle.isOn ? "on" : "off")})"; break;
                    case Button button: yield return $"{name}: (button){(button.interactable ? "" : " disabled")}"; break;
                    case TMP_Text label when !string.IsNullOrEmpty(label.text): yield return $"{name}: \"{label.text}\""; break;
                    case Text label when !string.IsNullOrEmpty(label.text): yield return $"{name}: \"{label.text}\""; break;
                    case Transform _: break;
                    default:
                        var shown = value.GetComponentsInChildren<TMP_Text>().Select(t => t.text)
                            .Concat(value.GetComponentsInChildren<Text>().Select(t => t.text))
                            .FirstOrDefault(t => !string.IsNullOrEmpty(t));
                        if (shown != null) yield return $"{name}: \"{shown}\"";
                        break;
                }
            }
        }

        private static string Option(TMP_Dropdown dropdown) =>
            dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : dropdown.value.ToString();

        public static IEnumerable<FieldInfo> Fields(System.Type type)
        {
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fields;
        }
    }
}
