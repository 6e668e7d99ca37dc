/*
 * Drives ExampleScene through a read, dispatch and print loop. Each command line is matched to a
 * case that touches Input, Engine or the scene. A bad line prints a usage note and skips the
 * report, and every accepted line ends with a four-line snapshot of menu, player, device and
 * cluster state.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Plays the host's part: builds the scene, then reads commands, one a line, from standard input,
// and after each prints what a player would see.
ExampleScene scene = new ExampleScene();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are skipped without an echo, so a script can carry
    // comments.
    if (words.Length == 0 || words[0].StartsWith("#"))
    {
        continue;
    }
    Console.WriteLine("> " + line);
    try
    {
        // InvariantCulture makes "1.5" parse the same under every locale; a missing word throws
        // IndexOutOfRangeException, which is caught below.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "mouse":
                Input.mousePosition = new Vector3(Number(1), Number(2), 0);
                break;
            case "press":
                // Held until the next frames command, because only RunFrame clears the buttons; a
                // press with no frames after it is read by no script.
                Input.buttonsDown.Add(words[1]);
                break;
            case "frames":
                for (int i = 0, count = int.Parse(words[1]); i < count; i++)
                {
                    Engine.RunFrame(ExampleScene.TimeStep);
                }
                break;
            case "place":
                scene.PlaceDeactivator(Number(1), Number(2));
                break;
            case "collect":
                scene.Collect();
                break;
            case "enter":
            case "leave":
                // Delivers the message to every behaviour on the cluster, with the player's
                // collider as the other body.
                Engine.SendTrigger(scene.cluster.gameObject, words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", scene.playerCollider);
                break;
            default:
                // An unknown command gets the same usage note as a bad argument.
                throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("usage: mouse X Y | press BUTTON | frames N | place X Z | collect | enter | leave");
        continue;
    }
    string OnOff(bool on) => on ? "on" : "off";
    Console.WriteLine($"  menu: '{scene.nameLabel.text}' '{scene.descriptionLabel.text}' '{scene.costLabel.text}', highlight {OnOff(scene.highlight.enabled)}, bolt icon {OnOff(scene.boltIcon.enabled)}");
    Console.WriteLine($"  build selection {(scene.player.GetIsSelectingBuild() ? "open" : "closed")}, slots unlocked {string.Concat(Enumerable.Range(0, 8).Select(i => scene.gameManager.GetSlotUnlocked(i) ? 1 : 0))}");
    Console.WriteLine($"  device bar {scene.progressBar.value:0.0}, status '{scene.statusLabel.text}'{(scene.statusLabel.color.Equals(Color.red) ? " in red" : "")}, deactivator {(scene.deactivator != null ? "stands" : "none")}");
    // Once despawned, the cluster compares equal to null, so only "gone" is printed.
    string cluster = scene.cluster != null ? $"emission {scene.pollutionCloud.emission.rateOverTime:0.0}, volume weight {scene.volume.weight:0.00}" : "gone";
    Console.WriteLine($"  cluster items {scene.GetItemsLeft()}, {cluster}, field of view {scene.playerCamera.fieldOfView}");
}
