// Stand-in for the phone around the game: the console host's commands behind UnityEngine.Player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Host
    {
        private static void Say(string line) => Player.Out.WriteLine(line);
        private static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

        private static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>An empty world at time zero; Load then builds a scene, Reset drops the PlayerPrefs held and the volume set.</summary>
        internal static void Reset(string scene)
        {
            World.Unload(true);
            Time.Reset();
            Input.Clear();
            Application.quitRequested = false;
            if (scene != null)
            {
                World.Build(scene);
            }
            else
            {
                PlayerPrefs.Drop();
                AudioListener.volume = 1f;
            }
        }

        internal static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
            {
                World.RunFrame();
            }
        }

        internal static void Tap() => Press(new Vector3(540, 960, 0), 0, 0);

        /// <summary>Pointer down, five frames of 150 px vertical travel (up: y grows), pointer up.</summary>
        internal static void Flick(bool up) => Press(new Vector3(540, up ? 585 : 1335, 0), up ? 150 : -150, 5);

        private static void Press(Vector3 at, float dy, int moves)
        {
            Input.pointer = at;
            Input.down = Input.held = true;
            for (int i = 0; i <= moves; i++)
            {
                World.RunFrame();
                Input.pointer += new Vector3(0, dy, 0);
            }

            Input.pointer -= new Vector3(0, dy, 0);
            Input.held = false;
            Input.up = true;
            World.RunFrame();
        }

        internal static GameObject Find(string name)
        {
            int hash = name.LastIndexOf('#');
            int index = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) && n >= 1)
            {
                index = n - 1;
                name = name.Substring(0, hash);
            }

            return World.FindByPath(name, index);
        }

        /// <summary>A CanvasGroup on the object or above it stops raycasts, or (interaction) makes controls not interactable.</summary>
        private static bool Blocked(GameObject g, bool interaction)
        {
            // Every ancestor's CanvasGroup counts here, while Unity stops climbing at a group
            // whose ignoreParentGroups is set.
            for (Transform t = g.transform; t != null; t = t.parentT)
            {
                if (t.go.GetComponents<CanvasGroup>().Any(cg => Enabled(cg) && (!cg.blocksRaycasts || interaction && !cg.interactable)))
                {
                    return true;
                }
            }

            return false;
        }

        private static GameObject Target(string name)
        {
            GameObject g = Find(name);
            if (g == null || Blocked(g, false))
            {
                Say(g == null ? "no active object named " + name : name + " does not take the pointer (CanvasGroup)");
                return null;
            }

            return g;
        }

        /// <summary>
        /// A click: pointer down, up and click on the object's handlers, and its Button's onClick when interactable.
        /// A hold (seconds given): pointer down, the seconds of frames, pointer up. Then one frame runs.
        /// </summary>
        internal static bool Click(string name, float hold = -1)
        {
            GameObject g = Target(name);
            if (g == null)
            {
                return false;
            }

            var button = hold < 0 ? g.GetComponent<Button>() : null;
            bool press = button != null && Enabled(button) && button.interactable && !Blocked(g, true);
            List<Component> handlers = g.components.FindAll(c => c is IEventSystemHandler && !(c is Selectable) && Enabled(c));
            List<IPointerDownHandler> downs = handlers.OfType<IPointerDownHandler>().ToList();
            List<IPointerUpHandler> ups = handlers.OfType<IPointerUpHandler>().ToList();
            // A hold sends no click and no Button onClick in this stub, whereas Unity's event
            // system still sends a click when the pointer is released over the pressed object,
            // however long it was held.
            List<IPointerClickHandler> clicks = hold < 0 ? handlers.OfType<IPointerClickHandler>().ToList() : new List<IPointerClickHandler>();
            if (!press && downs.Count + ups.Count + clicks.Count == 0)
            {
                Say(button != null ? "button " + name + " is disabled" : "nothing to " + (hold < 0 ? "click" : "hold") + " on " + name);
                return false;
            }

            var data = new PointerEventData { position = Input.pointer };
            downs.ForEach(h => Safe(() => h.OnPointerDown(data)));
            Wait(hold);
            ups.FindAll(h => (Object)h).ForEach(h => Safe(() => h.OnPointerUp(data)));
            clicks.ForEach(h => Safe(() => h.OnPointerClick(data)));
            if (press)
            {
                Safe(() => button.onClick.Invoke());
            }

            World.RunFrame();
            return true;
        }

        internal static bool Set(string name, string value)
        {
            GameObject g = Target(name);
            if (g == null)
            {
                return false;
            }

            var toggle = g.GetComponent<Toggle>();
            var dropdown = g.GetComponent<Dropdown>();
            var field = g.GetComponent<InputField>();
            string v = value.Trim().ToLowerInvariant();
            bool on = v == "true" || v == "1" || v == "on";
            if (toggle != null && (on || v == "false" || v == "0" || v == "off"))
            {
                Safe(() => toggle.isOn = on);
            }
            else if (dropdown != null && int.TryParse(v, out int index))
            {
                Safe(() => dropdown.value = index);
            }
            else if (field != null)
            {
                Safe(() =>
                {
                    field.text = value;
                    field.onEndEdit.Invoke(value);
                });
            }
            else
            {
                Say(toggle != null || dropdown != null ? "bad value for " + name + ": " + value : "nothing to set on " + name);
                return false;
            }

            World.RunFrame();
            return true;
        }

        /// <summary>A key down for one frame.</summary>
        internal static void Key(KeyCode code)
        {
            Input.keys.Add(code);
            World.RunFrame();
        }

        /// <summary>Back from the background: OnApplicationPause(false), then the first frame.</summary>
        internal static void Resume()
        {
            World.Broadcast("OnApplicationPause", false, true);
            World.RunFrame();
        }

        internal static void Quit()
        {
            World.Broadcast("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            Application.quitRequested = false;
        }

        internal static string Dump()
        {
            var text = new System.Text.StringBuilder();
            foreach (GameObject g in World.Scene(true))
            {
                foreach (Component c in g.components)
                {
                    if (!Enabled(c))
                    {
                        continue;
                    }

                    string shown = c is TMP_Text tmp ? tmp.text : c is Text label ? label.text : null;
                    string path = World.PathOf(g);
                    if (shown != null)
                    {
                        text.Append("text ").Append(path).Append(": ").AppendLine(shown.Replace("\r", "").Replace("\n", "\\n"));
                    }
                    else if (c is Button button)
                    {
                        text.Append("button ").Append(path).AppendLine(button.interactable && !Blocked(g, true) ? " interactable" : " disabled");
                    }
                }
            }

            return text.ToString();
        }

        /// <summary>One command a line; blank and # lines are skipped; ends at quit or the end of input, quitting.</summary>
        internal static void Run(TextReader input)
        {
            Application.quitRequested = false;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                if (!Command(line) || Application.quitRequested)
                {
                    break;
                }
            }

            Player.Quit();
        }

        private static bool Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            int lastSpace = rest.LastIndexOf(' ');
            float seconds;
            switch (words[0].ToLowerInvariant())
            {
                case "wait" when words.Length == 2 && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0:
                    Player.Wait(seconds);
                    break;
                case "tap" when words.Length == 1:
                    Player.Tap();
                    break;
                case "flick" when rest == "up" || rest == "down":
                    Player.Flick(rest == "up");
                    break;
                case "click" when rest.Length > 0:
                    Player.Click(rest);
                    break;
                case "hold" when lastSpace > 0 && float.TryParse(rest.Substring(lastSpace + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0:
                    Player.Hold(rest.Substring(0, lastSpace).Trim(), seconds);
                    break;
                case "set" when rest.Length > 0:
                    // The name is the shortest leading part naming an active object; the rest is the value.
                    int split = Enumerable.Range(0, rest.Length + 1).FirstOrDefault(i => (i == rest.Length || rest[i] == ' ') && Find(rest.Substring(0, i)) != null, -1);
                    split = split < 0 ? (rest.IndexOf(' ') < 0 ? rest.Length : rest.IndexOf(' ')) : split;
                    Player.Set(rest.Substring(0, split), split < rest.Length ? rest.Substring(split + 1) : "");
                    break;
                case "key" when Enum.TryParse(rest, true, out KeyCode key) && Enum.IsDefined(key) && !char.IsDigit(rest[0]):
                    Player.Key(key);
                    break;
                case "pause" when words.Length == 1:
                    Player.Pause();
                    break;
                case "resume" when words.Length == 1:
                    Player.Resume();
                    break;
                case "screen" when words.Length == 1:
                    Player.Out.Write(Player.Screen());
                    break;
                case "quit" when words.Length == 1:
                    return false;
                default:
                    Say("unknown command: " + line);
                    break;
            }

            return true;
        }
    }
}
