using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Crosstales.FB;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Systems.Communication.Model.Enumerations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SelviVio.Player
{
    /// <summary>
    /// The lines a person types: each clicks, sets, types into, chooses, slides or taps a shown
    /// control (named as ConsoleView prints it), presses keys or moves an axis, runs frames, plays
    /// another attendee, answers a dialog or gives the focus back.
    /// </summary>
    public static class Commands
    {
        public const string Help =
            "click|on|off View.control | type View.control text | choose View.control index | slide View.control value | " +
            "tap View.control x y | key Key[+Key] [seconds] | axis Name value [seconds] | wait seconds | " +
            "attendee Name [ping|say text|pm text|location|voice propose|accept|decline|ask|invite|card|greeting|lottery|leave] | file path | focus | offline | online | show | quit";

        /// <summary>The attendees brought in, by name.</summary>
        private static readonly Dictionary<string, OtherAttendee> Attendees = new Dictionary<string, OtherAttendee>();
        private static int _lastAttendeeId = 700;

        /// <summary>Runs one line; the frames it needs to take effect are the caller's.</summary>
        public static void Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            // A control to click or set is the rest of the line, so a list's label may hold spaces.
            var name = line.Trim().Substring(parts[0].Length).Trim();
            switch (parts[0])
            {
                case "click": Control<Button>(name).onClick.Invoke(); break;
                case "on": Control<Toggle>(name).isOn = true; break;
                case "off": Control<Toggle>(name).isOn = false; break;
                case "type": Type(parts); break;
                case "choose": Choose(parts); break;
                case "slide": Control<Slider>(parts[1]).value = Number(parts[2]); break;
                case "tap": Tap(parts); break;
                case "key": Key(parts); break;
                case "axis": Axis(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                case "wait": Program.RunFor(Number(parts[1])); break;
                case "attendee": Attendee(line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries)); break;
                case "file": FileBrowser.Answer(line.Trim().Substring(5).Trim()); break;
                case "focus": Host.SendApplicationFocus(true); break;
                case "offline": Host.Offline = true; break;
                case "online": Host.Offline = false; break;
                case "show": ConsoleView.PrintIfChanged(true); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("? " + Help); break;
            }
        }

        /// <summary>Each attendee brought in pings as the event's interval wants and answers what the game answers.</summary>
        public static void Tick()
        {
            foreach (var attendee in Attendees.Values) attendee.KeepUp();
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static void Type(string[] parts)
        {
            var text = parts.Length > 2 ? parts[2] : string.Empty;
            var control = Control<Selectable>(parts[1]);
            // Typing leaves the caret at the end of the text.
            if (control is TMP_InputField tmp)
            {
                tmp.text = text;
                tmp.MoveTextEnd(false);
            }
            else
            {
                ((InputField)control).text = text;
                ((InputField)control).MoveTextEnd(false);
            }
        }

        private static void Choose(string[] parts)
        {
            var index = int.Parse(parts[2], CultureInfo.InvariantCulture);
            var control = Control<Selectable>(parts[1]);
            if (control is TMP_Dropdown tmp) tmp.value = index;
            else ((Dropdown)control).value = index;
        }

        /// <summary>A pointer click at a point of a shown text, sent to the first click handler from the text's object up.</summary>
        private static void Tap(string[] parts)
        {
            var text = Control<Graphic>(parts[1], false);
            var point = parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
            var click = new PointerEventData(EventSystem.current) { position = new Vector2(point[0], point[1]), button = PointerEventData.InputButton.Left };
            ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(text.gameObject, click, (handler, data) => handler.OnPointerClick((PointerEventData)data));
        }

        /// <summary>Keys pressed together and held for the seconds (one frame when none are given); the lines that follow run meanwhile.</summary>
        private static void Key(string[] parts)
        {
            var seconds = parts.Length > 2 ? Number(parts[2]) : 0f;
            foreach (var key in parts[1].Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToList())
                Input.HoldKey(key, seconds);
        }

        /// <summary>An axis held at the value for the seconds (one frame when none are given); its name may hold spaces ("Mouse X").</summary>
        private static void Axis(string[] words)
        {
            var numbers = words.Length > 3 && float.TryParse(words[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 2 : 1;
            var seconds = numbers == 2 ? Number(words[^1]) : 0f;
            Input.SetAxis(string.Join(" ", words[1..^numbers]), Number(words[^numbers]), seconds);
        }

        private static void Attendee(string[] parts)
        {
            var name = parts[1];
            if (parts.Length == 2)
            {
                // A fresh id, in my area of the start room.
                Attendees[name] = new OtherAttendee(++_lastAttendeeId) { AreaIndex = NavigationModule.AreaIndex };
                Attendees[name].Ping(name);
                return;
            }
            if (!Attendees.TryGetValue(name, out var attendee)) throw new ArgumentException($"no attendee {name}: type attendee {name} first");
            var me = UsersModel.CurrentUserId;
            var text = parts.Length > 3 ? parts[3] : string.Empty;
            switch (parts[2])
            {
                case "ping": attendee.Ping(name); break;
                case "say": attendee.Say(text); break;
                case "pm": attendee.Message(me, text); break;
                case "location": attendee.ShareLocation(); break;
                case "voice" when text == "propose": attendee.Voice(me, VoiceChatEventKind.Propose); break;
                case "voice" when text == "ask": attendee.Voice(me, VoiceChatEventKind.RequestInvite); break;
                case "voice" when text == "invite": attendee.Voice(me, VoiceChatEventKind.Invite); break;
                case "voice" when text == "accept" || text == "decline": attendee.AnswerVoice(text == "accept"); break;
                case "card": attendee.Card<BusinessCardData>(me, text); break;
                case "greeting": attendee.Card<GreetingCardData>(me, text); break;
                case "lottery": attendee.EnterLottery(); break;
                case "leave":
                    attendee.Exit();
                    Attendees.Remove(name);
                    break;
                default: throw new ArgumentException("attendee Name [ping|say text|pm text|location|voice propose|accept|decline|ask|invite|card [text]|greeting [text]|lottery|leave]");
            }
        }

        /// <summary>
        /// The control that a name gives: View.field, View#2.field, or a path into a nested
        /// serializable field (View.field.inner) or into a list (View.list[label] or
        /// View.list[2]). A pointer reaches only a shown control, and only an interactable one
        /// when it is to be set.
        /// </summary>
        private static T Control<T>(string name, bool toSet = true) where T : Component
        {
            var path = name.Split('.');
            var view = ConsoleView.Named().Select(n => n.view).Where(v => v.GetType().Name == path[0].Split('#')[0])
                .ElementAtOrDefault(path[0].Contains('#') ? int.Parse(path[0].Split('#')[1], CultureInfo.InvariantCulture) - 1 : 0);
            if (view == null) throw new ArgumentException($"nothing shown is called {path[0]}");
            object value = view;
            foreach (var step in path.Skip(1))
            {
                var fieldName = step.Split('[')[0];
                var field = ConsoleView.Fields(value.GetType()).FirstOrDefault(f => f.Name == fieldName);
                if (field == null) throw new ArgumentException($"{path[0]} has no {step}");
                value = field.GetValue(value);
                if (step.Contains('[')) value = Element((IList)value, step.Substring(step.IndexOf('[') + 1).TrimEnd(']'));
            }
            // An item that is clicked is clicked through the button on its object.
            if (!(value is T) && value is Component item && item.GetComponent<T>() is T own) value = own;
            if (!(value is T control)) throw new ArgumentException($"{name} is not a {typeof(T).Name}");
            if (!ConsoleView.Shows(control)) throw new ArgumentException($"{name} is not shown");
            if (toSet && control is Selectable selectable && !selectable.IsInteractable()) throw new ArgumentException($"{name} is disabled");
            return control;
        }

        /// <summary>A list's element by the label it shows, or by its number.</summary>
        private static object Element(IList list, string key)
        {
            var elements = list.OfType<Component>().ToList();
            return elements.FirstOrDefault(e => ConsoleView.Label(e) == key) ??
                   (int.TryParse(key, out var n) && n >= 1 && n <= elements.Count ? elements[n - 1] : null);
        }
    }
}
