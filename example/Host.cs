/*
 * Parses one typed line into a command word and up to two arguments, resolves the named objects
 * through Find or Visible, and acts on the scene or its components. Commands that change state
 * then fall through to a single Engine.Frame. "show", "wait", "quit", unknown commands and every
 * failed lookup return early without that frame. All feedback, including lookup failures, goes to
 * the TextWriter given at construction. Hold and release actions come from the SceneBuilder's
 * Holds map, so they only work on the objects it registered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Runs the typed commands of a player on the scene: frames, clicks, holds, taps, drags,
    /// sliders, panels, debug options, particles, pause and quit, and shows what is on screen.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Used only for its Holds map, which links held buttons to their press and release
        /// actions.
        /// </summary>
        readonly SceneBuilder scene;
        readonly TextWriter output;

        public Host(SceneBuilder scene, TextWriter output)
        {
            this.scene = scene;
            this.output = output;
        }

        /// <summary>
        /// Runs one command line; false once the game has quit.
        /// </summary>
        public bool Execute(string line)
        {
            // Runs of spaces collapse, so "click   Mute" works like "click Mute". Words beyond
            // those a command reads are ignored.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string command = words[0];
            string argument = words.Length > 1 ? words[1] : null;
            GameObject target;

            switch (command)
            {
                // The seconds are parsed with the invariant culture, so "wait 1.5" means one and a
                // half seconds on any locale. The command returns before the trailing
                // Engine.Frame.
                case "wait":
                    Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    return true;
                case "click":
                    if ((target = Visible(argument)) == null) return true;
                    var button = target.GetComponent<Button>();
                    if (button == null)
                    {
                        output.WriteLine($"{argument} has no button");
                        return true;
                    }
                    // A listener that throws is logged instead of ending the command loop, and the
                    // frame after the switch still runs.
                    try
                    {
                        button.onClick.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    break;
                case "hold":
                case "release":
                    // "hold" and "release" share the lookup and then call the press or the release
                    // half of the registered pair.
                    if ((target = Visible(argument)) == null) return true;
                    if (!scene.Holds.TryGetValue(target, out var hold))
                    {
                        output.WriteLine($"{argument} can't be held");
                        return true;
                    }
                    (command == "hold" ? hold.press : hold.release)();
                    break;
                case "tap":
                    if ((target = Visible(argument)) == null) return true;
                    // The touch is placed at the object's world position in the Began phase, and
                    // the frame after the switch lets the game read it.
                    Input.SetTouch(target.transform.position, TouchPhase.Began);
                    break;
                case "drag":
                    if ((target = Visible(argument)) == null) return true;
                    // The third word names the drop target; when it is missing, Find(null) reports
                    // "no object". A target without a DragAndDropCell is skipped silently, but the
                    // frame still runs.
                    var cell = Visible(words.Length > 2 ? words[2] : null);
                    if (cell == null) return true;
                    cell.GetComponent<DragAndDropCell>()?.OnDrop(new PointerEventData { pointerDrag = target });
                    break;
                case "slide":
                    if ((target = Visible(argument)) == null) return true;
                    // The third word is the new value, parsed with the invariant culture; for
                    // example "slide Volume 0.5" sets the Volume slider to 0.5.
                    target.GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "open":
                case "close":
                    // Uses Find instead of Visible, so hidden panels can be opened or closed by
                    // name.
                    if ((target = Find(argument)) == null) return true;
                    target.SetActive(command == "open");
                    break;
                case "cheat":
                    // Looks up a public method of SROptions by exact name and invokes it with no
                    // arguments on SROptions.Current. A missing argument becomes an empty name,
                    // which finds no method.
                    var option = typeof(SROptions).GetMethod(argument ?? "");
                    if (option == null)
                    {
                        output.WriteLine($"no debug option {argument}");
                        return true;
                    }
                    option.Invoke(SROptions.Current, null);
                    break;
                case "particles":
                    if ((target = Visible(argument)) == null) return true;
                    // The emitter must be visible, but the object it hits is found even when
                    // hidden.
                    var other = Find(words.Length > 2 ? words[2] : null);
                    if (other == null) return true;
                    Engine.ParticleHit(target.GetComponent<ParticleSystem>(), other);
                    break;
                case "pause":
                case "resume":
                    // Broadcasts the pause flag to every object: true for "pause", false for
                    // "resume".
                    Engine.SendMessageToAll("OnApplicationPause", command == "pause");
                    break;
                case "show":
                    // "show" alone lists visible text and sliders; "show Name" prints that
                    // object's subtree, hidden parts included. Neither advances a frame.
                    if (argument == null)
                    {
                        ShowScreen();
                    }
                    else if ((target = Find(argument)) != null)
                    {
                        ShowTree(target, 0);
                    }
                    return true;
                case "quit":
                    Engine.SendMessageToAll("OnApplicationQuit");
                    // Returning false ends the read loop in Main.
                    return false;
                default:
                    output.WriteLine($"unknown command {command}");
                    return true;
            }
            // Reached only by commands that broke out of the switch, so each of them advances the
            // game by exactly one frame.
            Engine.Frame();
            return true;
        }

        /// <summary>
        /// The object called name, or the N-th of that name in scene order for name#N.
        /// </summary>
        public GameObject Find(string name)
        {
            // "Cell#3" splits into "Cell" and "3", giving index 2, which is the third object named
            // Cell in SceneObjects order. A missing or non-numeric suffix picks the first match.
            // "#0" gives index -1, which finds nothing and prints "no object".
            var parts = (name ?? "").Split('#');
            int index = parts.Length > 1 && int.TryParse(parts[1], out int n) ? n - 1 : 0;
            var found = Engine.SceneObjects().Where(o => o.name == parts[0]).ElementAtOrDefault(index);
            if (found == null)
            {
                output.WriteLine($"no object {name}");
            }
            return found;
        }

        GameObject Visible(string name)
        {
            var found = Find(name);
            // activeInHierarchy is false when the object or any ancestor is inactive, so a child
            // of a closed panel counts as hidden.
            if (found != null && !found.activeInHierarchy)
            {
                output.WriteLine($"{name} is hidden");
                return null;
            }
            return found;
        }

        void ShowScreen()
        {
            var named = new Dictionary<string, int>();
            // Iterates a snapshot of the scene objects, so the enumeration does not depend on the
            // live object list.
            foreach (var o in Engine.SceneObjects().ToList())
            {
                named[o.name] = named.TryGetValue(o.name, out int count) ? count + 1 : 1;
                if (!o.activeInHierarchy)
                {
                    continue;
                }
                // The parent's name is prefixed to tell apart same-named children, for example
                // "Dialog/Title".
                string label = o.transform.parent != null ? $"{o.transform.parent.name}/{o.name}" : o.name;
                // A TextMeshProUGUI text is preferred, and a Text is read only when there is none.
                string text = o.GetComponent<TextMeshProUGUI>()?.text ?? o.GetComponent<Text>()?.text;
                if (!string.IsNullOrEmpty(text))
                {
                    output.WriteLine($"{label}: {Flat(text)}");
                }
                var slider = o.GetComponent<Slider>();
                if (slider != null)
                {
                    // Prints at most three decimals without trailing zeros: 0.5 prints "0.5" and 1
                    // prints "1".
                    output.WriteLine($"{label}: {slider.value.ToString("0.###", CultureInfo.InvariantCulture)}");
                }
            }
        }

        void ShowTree(GameObject o, int depth)
        {
            var p = o.transform.position;
            // Indents two spaces per depth level. Only the object's own activeSelf is flagged, so
            // children under an inactive parent are listed without the mark. For example, a child
            // at depth 1 at (1.234, 0) prints as "  Name at (1.23, 0) rot 0".
            var line = $"{new string(' ', depth * 2)}{o.name}{(o.activeSelf ? "" : " (inactive)")} at ({p.x:0.##}, {p.y:0.##}) rot {o.transform.eulerAngles.z:0.#}";
            var renderer = o.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                line += $" sprite={renderer.sprite?.name} alpha={renderer.color.a:0.##}";
            }
            var image = o.GetComponent<Image>();
            if (image != null)
            {
                line += $" image={image.sprite?.name} alpha={image.color.a:0.##}";
            }
            string text = o.GetComponent<TextMeshProUGUI>()?.text ?? o.GetComponent<Text>()?.text;
            if (!string.IsNullOrEmpty(text))
            {
                line += $" text=\"{Flat(text)}\"";
            }
            var slider = o.GetComponent<Slider>();
            if (slider != null)
            {
                line += $" value={slider.value.ToString("0.###", CultureInfo.InvariantCulture)}";
            }
            var particles = o.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                line += particles.emitting ? " particles=on" : " particles=off";
            }
            var audio = o.GetComponent<AudioSource>();
            if (audio != null)
            {
                line += $" clip={audio.clip?.name} volume={audio.volume:0.##} playing={audio.isPlaying}";
            }
            output.WriteLine(line);
            // Recurses into children in sibling order, one level deeper each time.
            for (int i = 0; i < o.transform.childCount; i++)
            {
                ShowTree(o.transform.GetChild(i).gameObject, depth + 1);
            }
        }

        /// <summary>
        /// Drops carriage returns and turns newlines into " | ", so "a\r\nb" prints as "a | b".
        /// </summary>
        static string Flat(string text) => text.Replace("\r", "").Replace("\n", " | ");
    }
}
