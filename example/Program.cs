/*
 * Runs the game without Unity, driven from standard input: it registers the scenes and loads the
 * start menu, then turns each command into engine steps, a mouse move or a button press, and
 * prints a text view of the screen. Time only moves through Wait, which calls Engine.Step once per
 * 0.02 s frame. Click stands in for UI buttons. The loop stops at end of input or once
 * Application.quitting has fired.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * 代替 Unity 运行游戏：每行一条命令（mouse X Y、wait S、click NAME），屏幕以文字显示。
 */
public static class Program {

    static bool quit = false;

    public static void Main() {
        Application.quitting += () => quit = true;
        Scenes.Register();
        // LoadScene only records the index. This step runs on the empty scene and builds scene 0
        // at its end, so the first Show prints the menu at 0.00 s.
        SceneManager.LoadScene(0);
        Engine.Step();
        Show();

        string line;
        while (!quit && (line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "mouse") {
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
            } else if (words.Length == 2 && words[0] == "wait") {
                // 每过一秒看一次屏幕
                for (float left = Number(words[1]); left > 0f; left -= 1f) {
                    // For wait 2.5 this runs Wait(1), Wait(1) and Wait(0.5), printing after each.
                    Wait(Math.Min(left, 1f));
                    Show();
                }
            } else if (words.Length == 2 && words[0] == "click") {
                if (!Click(words[1])) {
                    Console.WriteLine($"no {words[1]} button on the screen");
                } else if (!quit) {
                    // 一步载入场景，一步开始
                    Wait(2 * Time.deltaTime);
                    Show();
                }
            } else if (words.Length > 0) {
                Console.WriteLine($"unknown command: {line}");
            }
        }
        Console.WriteLine("bye");
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Wait(float seconds) {
        // Only whole frames run: 0.5 s gives 25 steps, and anything under 0.01 s rounds to none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) {
            Engine.Step();
        }
    }

    // 像 Button 的 OnClick 一样按名字调用显示中的画布上的方法
    public static bool Click(string name) {
        // A match needs an enabled Canvas on the script's own GameObject and a public instance
        // method declared on the script's class itself, not inherited. The first match in scene
        // order wins.
        MonoBehaviour button = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .FirstOrDefault(b => b.GetComponent<Canvas>()?.enabled == true && b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) != null);
        // The method is invoked with no arguments, so button methods must take none.
        button?.GetType().GetMethod(name).Invoke(button, null);
        return button != null;
    }

    static void Show() {
        Console.WriteLine($"== {Time.timeSinceLevelLoad:F2} s, scene {SceneManager.GetActiveScene().buildIndex}");
        GameController controller = GameObject.FindGameObjectWithTag("GameController")?.GetComponent<GameController>();
        if (controller == null) {
            Console.WriteLine("start menu: [StartGame] [Quit]");
            return;
        }
        if (controller.scoreText.enabled) {
            Console.WriteLine(controller.scoreText.text);
        }
        PlayerController ship = GameObject.FindGameObjectWithTag("Player")?.GetComponent<PlayerController>();
        if (ship != null) {
            Console.WriteLine($"ship at {ship.transform.position}, health bar {ship.healthBar.rectTransform.localScale.x:F2}, shield bar {ship.shieldBar.rectTransform.localScale.x:F2}"
                + (ship.shield.enabled ? ", shield on" : "") + (ship.spriteRenderer.color.a < 1f ? ", blinking" : ""));
        }
        Console.WriteLine($"enemies {Count("Enemy")}, warnings {UnityEngine.Object.FindObjectsOfType<DestoryObject>().Length}, bullets {Count("Bullet")}, shield pick-ups {Count("ShieldSmall") + Count("ShieldBig")}");
        if (controller.gameOver.enabled) {
            Console.WriteLine($"GAME OVER  {controller.overScore.text}  [Restart] [Quit]");
        }
    }

    static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;
}
