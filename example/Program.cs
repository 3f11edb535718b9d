/*
 * Runs the game without a window through Host. Main registers the scene builders, loads scene 0,
 * then alternates Step and Show until input runs out or Application.Quit sets Host.quit. Step
 * turns a line into a button click or a timed key hold. Show reads the level's scripts, UI and
 * camera to build the status line.
 */
using System;
using System.Linq;
using System.Text;
using Cinemachine;
using UnityEngine;

/// <summary>
/// The start: loads scene 0 and plays one step per line of standard input, e.g. "RightArrow Z 30"
/// (keys held together for 30 frames, going down on the first) or "click GameStart" (a button).
/// After each step it prints one line of what the screen shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Scenes.Register();
        Host.Load(0);
        Console.WriteLine(Show());
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Step(line);
            Console.WriteLine(Show());
        }
    }

    public static void Step(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "click")
        {
            Host.Click(words[1]);
            return;
        }
        // When the last word is a number it gives the frame count, otherwise the step lasts one
        // frame: "RightArrow Z 30" holds for 30 frames and "Space" for 1.
        int frames = words.Length > 0 && int.TryParse(words[^1], out var n) ? n : 1;
        // Numeric words are dropped from the keys. An unknown name becomes KeyCode.None, which is
        // still held after the warning.
        var keys = words.Where(w => !int.TryParse(w, out _)).Select(w => Enum.TryParse<KeyCode>(w, out var key) ? key : KeyCode.None).ToList();
        if (keys.Contains(KeyCode.None)) Console.WriteLine("unknown key in: " + line);
        Host.Hold(keys, frames);
    }

    public static string Show()
    {
        if (Host.quit) return "quit";
        // Scene 0 has none of the level's scripts, so their instances are not read there.
        if (Host.scene == 0) return "scene 0 | start menu: click GameStart or click GameEnd";
        var player = Player.instance;
        var form = player.currentStateObject.transform;
        var ui = UIManager.instance;
        var frame = ScoreDetector.instance.detectionArea;
        // A slot whose image is inactive prints "-" instead of its count text.
        var slots = Enumerable.Range(0, 3).Select(i => ui.items_images[i].gameObject.activeSelf ? ui.texts[i].text : "-");
        return $"scene 1 | form {player.playerState} at {(Vector2)form.position} facing {(form.localScale.x < 0 ? "left" : "right")}"
            + $" {(player.isGrounded ? "grounded" : "in air")} | charges {player.HaveStates[1]}/{player.HaveStates[2]}/{player.HaveStates[3]}"
            + $" | hearts {string.Concat(ui.images.Select(h => h.color.g > 0 ? "W" : "R"))} | slots {string.Join(" ", slots)}"
            + $" | \"{ScoreDetector.instance.Score.text}\" \"{ui.scoreText.text}\""
            + $" | frame {(frame.GetComponent<UnityEngine.UI.Image>().color.a > 0 ? "at " + frame.anchoredPosition : "hidden")}"
            + $" | {(ui.win.activeSelf ? "win panel, score " + ui.text_score.text : "no win panel")}"
            + $" | camera at {(Vector2)UnityEngine.Object.FindObjectOfType<CinemachineBrain>().transform.position}";
    }
}
