/*
 * Drives the game from text commands instead of a real device. Start registers the three scene
 * builders once, sets the test flag and loads a scene. Execute splits each line into words and
 * sends it to the engine as time passing, a mouse event, a key, a focus change, or a tap or value
 * change on a control; Show prints the state of the screen. Find resolves a control by name or
 * path (built by PathOf), and Tap, Set and Show all rely on it or on PathOf.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What Unity and the scene files would do: registers a builder per scene, loads the first
    /// one, and turns typed commands into frames and the player's taps, clicks and keys.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Guards the one-time setup, so calling Start again only sets the flag and loads a scene,
        /// without building Units or registering the scenes twice.
        /// </summary>
        private static bool _registered;

        public static void Start(string scene, bool isTestMode)
        {
            if (!_registered)
            {
                _registered = true;
                Units.Build();
                // Adds the fastest-time board to the local platform's LowerIsBetter list.
                UnityEngine.SocialPlatforms.Local.LowerIsBetter.Add(Leaderboards.GetFastest());
                Engine.RegisterScene("MainMenu", MainMenuScene.Build);
                Engine.RegisterScene("GameGood", GameGoodScene.Build);
                Engine.RegisterScene("Multiplaer", MultiplaerScene.Build);
            }
            // Set before LoadScene, so the GameGood builder sees the new value when it runs.
            GameGoodScene.IsTestMode = isTestMode;
            Engine.LoadScene(scene);
        }

        /// <summary>Runs one command line; false once the program should end.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // Splitting on spaces with empty entries removed turns "  tap  Menu " into ["tap",
            // "Menu"].
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line does nothing but still reports whether a quit has been requested.
                return !Engine.QuitRequested;
            }
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    // Seconds are parsed with the invariant culture, so "wait 1.5" works with any
                    // system locale.
                    Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    // The remaining words are joined again, so "tap Main Camera" looks for "Main
                    // Camera".
                    Tap(string.Join(" ", words.Skip(1)), output);
                    break;
                case "mouse":
                    var x = float.Parse(words[2], CultureInfo.InvariantCulture);
                    var y = float.Parse(words[3], CultureInfo.InvariantCulture);
                    // Only "down" presses; any other second word releases. Either way one frame is
                    // then run so the event is processed.
                    if (words[1] == "down")
                    {
                        Engine.MouseDown(x, y);
                    }
                    else
                    {
                        Engine.MouseUp(x, y);
                    }
                    Engine.Frame();
                    break;
                case "set":
                    Set(words[1], string.Join(" ", words.Skip(2)), output);
                    break;
                case "key":
                    // The word must be a KeyCode member name such as "Escape"; Enum.Parse throws
                    // on anything else.
                    Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    Engine.Frame();
                    break;
                case "focus":
                    Engine.Focus(bool.Parse(words[1]));
                    break;
                case "show":
                    Show(output);
                    break;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
            // Output is flushed after each command so the caller sees it right away.
            output.Flush();
            return !Engine.QuitRequested;
        }

        /// <summary>Siblings of the same name are told apart by their index: Row[0], Row[1].</summary>
        private static string PathOf(Transform t)
        {
            // Walks up to the root, joining names with "/". Only siblings with the same name are
            // counted: for children A, B, A, the second A becomes "A[1]" and B gets no index.
            var name = t.name;
            if (t.parent != null)
            {
                var twins = Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(c => c.name == t.name).ToList();
                if (twins.Count > 1)
                {
                    name += "[" + twins.IndexOf(t) + "]";
                }
            }
            return t.parent == null ? name : PathOf(t.parent) + "/" + name;
        }

        /// <summary>The topmost (latest) active object of that name or path.</summary>
        private static GameObject Find(string name)
        {
            // Inactive objects are skipped, and LastOrDefault picks the latest scene object that
            // matches. A plain name must match exactly. A name with "/" matches the end of the
            // path, and the leading "/" keeps "Star/Text" from matching "PerfectStar/Text".
            return Engine.SceneObjects().LastOrDefault(o => o.activeInHierarchy &&
                (o.name == name || (name.Contains("/") && ("/" + PathOf(o.transform)).EndsWith("/" + name))));
        }

        private static void Tap(string name, TextWriter output)
        {
            // A missing target leads to the "no active button" message below, through the empty
            // handler array.
            var target = Find(name);
            var button = target == null ? null : target.GetComponent<Button>();
            if (button != null)
            {
                // A button that is not interactable is never clicked, and its pointer handlers are
                // not tried either.
                if (button.interactable)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    output.WriteLine("tap: " + name + " is not interactable");
                }
                return;
            }
            var handlers = target == null ? new IPointerDownHandler[0] : target.GetComponents<IPointerDownHandler>();
            foreach (var handler in handlers)
            {
                // Objects without a Button get a pointer-down event at their own transform
                // position, for every IPointerDownHandler on them.
                handler.OnPointerDown(new PointerEventData { position = target.transform.position });
            }
            if (handlers.Length == 0)
            {
                output.WriteLine("tap: no active button " + name);
            }
        }

        private static void Set(string name, string value, TextWriter output)
        {
            // Checks are made in a fixed order: InputField takes text, Slider takes a float and
            // Dropdown takes an option index.
            var target = Find(name);
            if (target == null)
            {
                output.WriteLine("set: no active control " + name);
            }
            else if (target.GetComponent<InputField>() != null)
            {
                target.GetComponent<InputField>().text = value;
            }
            else if (target.GetComponent<Slider>() != null)
            {
                target.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (target.GetComponent<Dropdown>() != null)
            {
                target.GetComponent<Dropdown>().value = int.Parse(value, CultureInfo.InvariantCulture);
            }
            else
            {
                output.WriteLine("set: " + name + " is not an input field, slider or dropdown");
            }
        }

        /// <summary>The scene, the time scale, and what the canvas shows: texts, buttons, and images with a sprite or a partial fill.</summary>
        private static void Show(TextWriter output)
        {
            // The first line gives the active scene and time scale, for example "scene GameGood,
            // timeScale 1".
            output.WriteLine("scene " + SceneManager.GetActiveScene().name + ", timeScale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
            // Only active root canvases are walked; within them, Show(Transform) goes on to active
            // children only.
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects().Where(r => r.GetComponent<Canvas>() != null && r.activeSelf))
            {
                Show(root.transform, output);
            }
            foreach (var music in Engine.SceneObjects().SelectMany(o => o.GetComponents<AudioSource>()).Where(a => a.loop && a.isPlaying))
            {
                // A looping, playing AudioSource is treated as music, and its volume is printed to
                // two decimals.
                output.WriteLine("music " + music.clip.name + " volume " + music.volume.ToString("0.00", CultureInfo.InvariantCulture));
            }
            // The field is not drawn, so its fighters are listed: every unit out of the pool, and the boss.
            foreach (var unit in Engine.SceneObjects().Select(o => o.GetComponent<Unit>()).Where(u => u != null && !u.StopMode && u.ActionType != ActionType.Wait && u.gameObject.activeInHierarchy))
            {
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "field {0} {1} x={2:0.0} health {3:0.#}/{4:0.#} {5} anim {6:0.00}",
                    unit.Name, unit.IsPlayer ? "player" : "enemy", unit.GetCurrentPosition().x, unit.CurrentHealth, unit.Health, unit.ActionType, unit.GetAnimator().speed));
            }
            // Effects are listed only when a GameScope-tagged object exists with a GameScopeBase
            // component whose deceleration list is not null.
            var scope = GameObject.FindGameObjectWithTag("GameScope")?.GetComponent<GameScopeBase>();
            if (scope != null && scope.GetDeacelerationAreaEffects() != null)
            {
                foreach (var effect in scope.GetDeacelerationAreaEffects().Cast<AreaEffectButton>().Concat(scope.GetPlayerRageAreaEffects()).Concat(scope.GetDiscordAreaEffects()))
                {
                    output.WriteLine("effect " + effect.name + " on the field");
                }
            }
            // The boss is printed from its Boss component, even if it was already listed as a unit
            // above.
            foreach (var boss in Engine.SceneObjects().Select(o => o.GetComponent<Boss>()).Where(b => b != null))
            {
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "field boss x={0:0.0} health {1:0.#}/{2:0.#} {3}",
                    boss.GetCurrentPosition().x, boss.CurrentHealth, boss.Health, boss.ActionType));
            }
        }

        private static void Show(Transform t, TextWriter output)
        {
            // Depth-first: the object's own lines come before its children's, all under the path
            // from PathOf.
            var path = PathOf(t);
            var text = t.GetComponent<Text>();
            if (text != null)
            {
                // Line breaks are replaced with " | ", so each text stays on one output line.
                output.WriteLine(path + ": " + text.text.Replace("\n", " | "));
            }
            var button = t.GetComponent<Button>();
            if (button != null)
            {
                output.WriteLine(path + " [button] " + (button.interactable ? "interactable" : "not interactable"));
            }
            var slider = t.GetComponent<Slider>();
            if (slider != null)
            {
                output.WriteLine(path + " [slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            }
            var dropdown = t.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                // Prints the text of the selected option, not its index.
                output.WriteLine(path + " [dropdown " + dropdown.options[dropdown.value].text + "]");
            }
            var image = t.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                output.WriteLine(path + " [image " + image.sprite.name + "]");
            }
            // A fill is printed only when below 1, so full images add no line.
            if (image != null && image.fillAmount < 1)
            {
                output.WriteLine(path + " [fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            }
            for (var i = 0; i < t.childCount; i++)
            {
                // activeSelf is checked per child, so an inactive child hides its whole subtree.
                if (t.GetChild(i).gameObject.activeSelf)
                {
                    Show(t.GetChild(i), output);
                }
            }
        }
    }
}
