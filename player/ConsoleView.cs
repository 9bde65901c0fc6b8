using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Screens;
using SelviVio.Activities.Modules.Gathering.Entities;
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.App.Modules.World.Model.DataHolders;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Player
{
    /// <summary>
    /// What a person would see: every shown view (screens, popups, top, middle and HUD panels) with
    /// its controls and the items listed in it, printed when it changes, and a [world] line of my
    /// avatar and what is around it, printed when that changes. Views and items are named as
    /// commands name them: View, Item#n (numbered in the order shown), and a control by its
    /// field's path (field, field.nested, list[label] or list[n]).
    /// </summary>
    public static class ConsoleView
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly Game = typeof(BaseSubview).Assembly;
        private static readonly Dictionary<System.Type, List<FieldInfo>> FieldsByType = new Dictionary<System.Type, List<FieldInfo>>();
        private static string _last = string.Empty;
        private static string _lastWorld = string.Empty;
        private static string _lastBoards = string.Empty;

        public static void PrintIfChanged(bool force = false)
        {
            var view = Describe();
            if (force || view != _last) System.Console.WriteLine(_last = view);
            var world = World();
            if (world != null && (force || world != _lastWorld)) System.Console.WriteLine(_lastWorld = world);
            var boards = Boards();
            if (boards == null && _lastBoards.Length > 0) System.Console.WriteLine("[in the world] nothing" + (_lastBoards = string.Empty));
            else if (boards != null && (force || boards != _lastBoards)) System.Console.WriteLine(_lastBoards = boards);
        }

        /// <summary>The shown screens and subviews.</summary>
        public static IEnumerable<MonoBehaviour> Shown() =>
            Named().Select(n => n.view).Where(v => IsView(v) && v.gameObject.activeInHierarchy);

        /// <summary>
        /// What a command can name, in the order printed: each shown view (and each hidden one
        /// whose controls are shown elsewhere, such as the admin panels' buttons) followed by the
        /// items shown in it. A view's name is its type's, with #n when more than one is listed;
        /// an item's is its type's with #n, counted in the order shown.
        /// </summary>
        public static List<(string name, MonoBehaviour view)> Named()
        {
            var views = new List<(MonoBehaviour view, List<MonoBehaviour> items)>();
            var world = new List<MonoBehaviour>();
            foreach (var root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
                Walk(root, null, null, views, world);
            // What the scene shows in the world itself (boards, screens), listed after the views.
            if (world.Count > 0) views.Add((null, world));
            var named = new List<(string, MonoBehaviour)>();
            var counts = new Dictionary<System.Type, int>();
            foreach (var (view, items) in views)
            {
                var type = view?.GetType();
                var same = views.Count(v => v.view?.GetType() == type);
                if (view != null) named.Add((same > 1 ? $"{type.Name}#{Count(counts, type)}" : type.Name, view));
                foreach (var item in items)
                    named.Add(($"{item.GetType().Name}#{Count(counts, item.GetType())}", item));
            }
            return named;
        }

        private static int Count(Dictionary<System.Type, int> counts, System.Type type) =>
            counts[type] = counts.TryGetValue(type, out var n) ? n + 1 : 1;

        private static void Walk(Transform transform, List<MonoBehaviour> items, HashSet<object> held, List<(MonoBehaviour, List<MonoBehaviour>)> views, List<MonoBehaviour> world)
        {
            var shown = transform.gameObject.activeInHierarchy;
            foreach (var component in transform.GetComponents<MonoBehaviour>())
            {
                if (IsView(component))
                {
                    if (!shown && !Controls(component).Any()) continue;
                    var own = new List<MonoBehaviour>();
                    views.Add((component, own));
                    if (!shown) continue;
                    items = own;
                    held = Held(component, new HashSet<object>(), 0);
                }
                else if (shown && items != null && IsItem(component) && !held.Contains(component) && Controls(component).Any())
                {
                    items.Add(component);
                }
                else if (shown && items == null && IsItem(component) && held?.Contains(component) != true && Controls(component).Any() &&
                         component.GetComponentInParent<BaseLocalCharacterEntity>() == null)
                {
                    world.Add(component);
                    held = Held(component, held ?? new HashSet<object>(), 0);
                }
            }
            foreach (Transform child in transform)
                Walk(child, items, held, views, world);
        }

        /// <summary>The game's components that a view's fields hold, directly or through a helper's, which are listed as its controls.</summary>
        private static HashSet<object> Held(object owner, HashSet<object> held, int depth)
        {
            foreach (var value in Fields(owner.GetType()).Select(f => f.GetValue(owner)).Where(v => v != null && depth < 3 && (IsItem(v) || IsPlain(v.GetType()))))
                if (held.Add(value)) Held(value, held, depth + 1);
            return held;
        }

        /// <summary>One of the game's own components (a list item, a helper) that is not a view.</summary>
        private static bool IsItem(object value) =>
            value is MonoBehaviour m && m.GetType().Assembly == Game && !IsView(m) && !(m is BaseTextLocalizer);

        private static bool IsView(MonoBehaviour m) => m is BaseScreen || m is BaseSubview;

        private static string Kind(MonoBehaviour view) =>
            view is BaseScreen ? "screen" : view is BasePopupSubview ? "popup" : view is BaseTopSubview ? "top" :
            view is BaseMiddleSubview ? "middle" : view is BaseHudSubview ? "hud" : "subview";

        private static string Describe()
        {
            var text = new StringBuilder();
            foreach (var (name, view) in Named().Where(n => !InTheWorld(n.view)))
            {
                if (IsView(view))
                {
                    text.AppendLine($"[{Kind(view)}] {name}{(view.gameObject.activeInHierarchy ? "" : " (hidden)")}");
                    foreach (var line in Controls(view))
                        text.AppendLine("    " + line);
                }
                else
                {
                    text.AppendLine($"    {name}: {string.Join(", ", Controls(view))}");
                }
            }
            return text.Length == 0 ? "[nothing shown]" : text.ToString().TrimEnd();
        }

        /// <summary>What the scene shows in the world itself (boards, screens), printed apart as it changes on its own.</summary>
        private static string Boards()
        {
            var boards = Named().Where(n => InTheWorld(n.view)).Select(n => $"    {n.name}: {string.Join(", ", Controls(n.view))}").ToList();
            return boards.Count == 0 ? null : "[in the world]\n" + string.Join("\n", boards);
        }

        private static bool InTheWorld(MonoBehaviour item) =>
            !IsView(item) && item.GetComponentInParent<BaseScreen>(true) == null && item.GetComponentInParent<BaseSubview>(true) == null;

        /// <summary>My avatar: where it is, the body it shows, the camera, its state and reactions, and who and which gathering items are near; null before the game scene.</summary>
        private static string World()
        {
            var me = CharacterModule.GetMyLocalCharacter();
            if (me == null) return null;
            var p = me.Position;
            var animator = me.GetComponentInChildren<AvatarPrefabHolder>()?._data._animator;
            var state = animator == null ? "" : $", {(CharacterState)animator.GetInteger(AnimationParameters.PlayerStateId)}";
            var reactions = string.Join(" ", me.GetComponentsInChildren<BaseFeature>().Select(f => f._kind));
            // An item is gone once its destroyer for a gathering or for the game's end is switched on.
            var items = Object.FindObjectsOfType<GatheringEntity>().Where(i => new[] { "_gameObjectDestroyerByTrigger", "_gameObjectDestroyerByGameFinished" }
                .All(f => !((GameObject)typeof(GatheringEntity).GetField(f, Instance).GetValue(i)).activeSelf)).ToArray();
            return string.Format(CultureInfo.InvariantCulture,
                "[world] me at ({0:0.0}, {1:0.0}, {2:0.0}) facing {10:0} showing {13} in room {3} area {4}, camera {5}{6}{7}; near: {8} attendees{12}, {9} bots{14}{11}",
                p.x, p.y, p.z, NavigationModule.RoomId, NavigationModule.AreaIndex, CamerasModule.CurrentMode, state,
                reactions.Length > 0 ? ", reacting " + reactions : "", CharacterModule.GetOtherLocalCharacters().Count(),
                Object.FindObjectsOfType<BotPerformer>().Length, me.transform.eulerAngles.y, Badges() is { Length: > 0 } badges ? "; badges " + badges : "",
                string.Concat(CharacterModule.GetOtherLocalCharacters().Select(o => At(o.Position)
                    + (o.GetComponentsInChildren<SkinnedMeshRenderer>().Any(r => r.sharedMaterial != null && r.sharedMaterial.GetTexture("_SimpleDetailMap") != null) ? " painted" : ""))),
                string.Join(" ", me.GetComponentsInChildren<SkinnedMeshRenderer>().Where(r => !r.forceRenderingOff).Select(r => r.name)),
                items.Length > 0 ? $", {items.Length} gathering items{string.Concat(items.Select(i => At(i.transform.position)))}" : "")
                + Scenery();
        }

        private static string At(Vector3 position) =>
            string.Format(CultureInfo.InvariantCulture, " at ({0:0.0}, {1:0.0}, {2:0.0})", position.x, position.y, position.z);

        /// <summary>The special objects and world parts shown, and the sky's colour.</summary>
        private static string Scenery()
        {
            var shown = Object.FindObjectsOfType<SpecialObjectHolder>(true).Select(h => h._data._gameObject)
                .Concat(Object.FindObjectsOfType<WorldPartHolder>(true).Select(h => h._data._gameObject))
                .Where(go => go != null && go.activeInHierarchy).Select(go => go.name);
            var sky = RenderSettings.skybox == null ? "" : string.Format(CultureInfo.InvariantCulture, "; sky ({0:0.00}, {1:0.00}, {2:0.00})",
                RenderSettings.skybox.color.r, RenderSettings.skybox.color.g, RenderSettings.skybox.color.b);
            return "; shown: " + string.Join(", ", shown) + sky;
        }

        /// <summary>
        /// The shown controls that an object's fields hold, as "path: value"; the fields of a
        /// plain serializable object or of a helper component that a field holds are listed under
        /// its path, and the game's items in a list are listed as items.
        /// </summary>
        private static IEnumerable<string> Controls(object owner, string prefix = "", int depth = 0)
        {
            foreach (var field in Fields(owner.GetType()))
            {
                var value = field.GetValue(owner);
                var name = prefix + field.Name;
                if (value is Component component && (IsView(component as MonoBehaviour) || !Shows(component))) continue;
                if (value == null) continue;
                if (depth < 3 && (IsItem(value) || IsPlain(value.GetType())))
                {
                    foreach (var nested in Controls(value, name + ".", depth + 1))
                        yield return nested;
                }
                else if (value is Component control)
                {
                    if (Value(control) is string shown) yield return $"{name}: {shown}";
                }
                else if (value is IList list && !(value is System.Array array && array.GetType().GetElementType().IsPrimitive))
                {
                    var elements = list.OfType<Component>().ToList();
                    // An element placed in one of its owner's places (a flipchart's sides) tells which.
                    var places = Fields(owner.GetType()).Where(f => typeof(Transform).IsAssignableFrom(f.FieldType)).ToDictionary(f => f.Name, f => (Transform)f.GetValue(owner));
                    for (var i = 0; i < elements.Count; i++)
                        if (Shows(elements[i]) && !(elements[i] is MonoBehaviour m && (IsView(m) || IsItem(m) && Controls(m).Any())) && Value(elements[i]) is string shown)
                            yield return $"{name}[{Label(elements[i]) ?? (i + 1).ToString()}]: {shown}"
                                + (places.Count > 1 && places.FirstOrDefault(p => p.Value == elements[i].transform.parent).Key is string place ? " in " + place : "");
                }
            }
        }

        /// <summary>The texts shown on the other attendees' avatars (their badges), quoted.</summary>
        private static string Badges() =>
            string.Join(" ", CharacterModule.GetOtherLocalCharacters()
                .SelectMany(o => o.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled).Select(t => t.text)
                    .Concat(o.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => t.text)))
                .Where(t => !string.IsNullOrEmpty(t)).Select(t => $"\"{t}\""));

        /// <summary>A plain serializable object of the game's, whose fields the scene sets as a component's.</summary>
        public static bool IsPlain(System.Type type) =>
            type.IsClass && type.Assembly == Game && type.IsDefined(typeof(System.SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type);

        public static bool Shows(Component control) =>
            control != null && control.gameObject.activeInHierarchy && (!(control is Behaviour behaviour) || behaviour.enabled);

        /// <summary>What a control shows, or null when it shows nothing.</summary>
        private static string Value(Component control)
        {
            var disabled = control is Selectable selectable && !selectable.IsInteractable() ? " disabled" : "";
            switch (control)
            {
                case TMP_InputField input: return $"[{input.text}]{disabled}";
                case InputField input: return $"[{input.text}]{disabled}";
                case TMP_Dropdown dropdown:
                    return $"<{Option(dropdown.value, dropdown.options.Select(o => o.text).ToList())}> of {string.Join(", ", dropdown.options.Select(o => o.text))}{disabled}";
                case Dropdown dropdown:
                    return $"<{Option(dropdown.value, dropdown.options.Select(o => o.text).ToList())}> of {string.Join(", ", dropdown.options.Select(o => o.text))}{disabled}";
                case Toggle toggle: return $"({(toggle.isOn ? "on" : "off")}{Quoted(Label(toggle))}){disabled}";
                case Button button: return $"(button{Quoted(Label(button))}){disabled}";
                case Slider slider: return string.Format(CultureInfo.InvariantCulture, "(slider {0:0.##} of {1:0.##}..{2:0.##}){3}", slider.value, slider.minValue, slider.maxValue, disabled);
                case TMP_Text label: return string.IsNullOrEmpty(label.text) ? null : $"\"{label.text}\"";
                case Text label: return string.IsNullOrEmpty(label.text) ? null : $"\"{label.text}\"";
                case Image image: return image.sprite == null ? null : $"<image {image.sprite.rect.width:0}x{image.sprite.rect.height:0}>";
                case RawImage image: return image.texture == null ? null : $"<image {image.texture.width}x{image.texture.height}>";
                case BaseTextLocalizer localizer: return Quoted(Label(localizer))?.Trim();
                case ICODES.STUDIO.WWebView.WWebView page: return string.IsNullOrEmpty(page.Url) ? null : $"<page {page.Url}>";
                case Transform _: return null;
                default:
                    if (control.GetComponent<Button>() is Button own) return Value(own);
                    var raw = control.GetComponentsInChildren<RawImage>().FirstOrDefault(i => i.enabled && i.texture != null);
                    return raw == null ? null : Value(raw);
            }
        }

        /// <summary>The first text shown on or under a control.</summary>
        public static string Label(Component control) =>
            control.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled).Select(t => t.text)
                .Concat(control.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => t.text))
                .FirstOrDefault(t => !string.IsNullOrEmpty(t));

        private static string Quoted(string label) => label == null ? null : $" \"{label}\"";

        private static string Option(int value, List<string> options) => value >= 0 && value < options.Count ? options[value] : value.ToString();

        /// <summary>An object's instance fields, its base classes' first.</summary>
        public static List<FieldInfo> Fields(System.Type type)
        {
            if (FieldsByType.TryGetValue(type, out var fields)) return fields;
            fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                fields.InsertRange(0, t.GetFields(Instance).Where(f => !f.Name.Contains('<')));
            return FieldsByType[type] = fields;
        }
    }
}
