/*
 * Builds the two scenes in code. Register puts StartMenu at build index 0 and Game at 1, and the
 * engine calls the matching builder when a load takes effect. Game creates the prefabs first,
 * which stay out of the scene until cloned. It then wires their references into three enemy
 * prefabs, the GameController with its UI, and the player ship.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * 代替 Unity 编辑器搭建构建设置里的两个场景。美术都是空白占位。
 */
public static class Scenes {

    public static void Register() {
        // The list is cleared first, so calling Register again, as every test does, keeps exactly
        // two entries.
        Engine.scenes.Clear();
        Engine.scenes.Add(StartMenu);
        Engine.scenes.Add(Game);
    }

    // 场景 0：开始菜单
    static void StartMenu() {
        MainCamera();
        // The script sits on the Canvas object because Program.Click only accepts scripts whose
        // own GameObject has an enabled Canvas.
        new GameObject("Canvas").AddComponent<Canvas>().gameObject.AddComponent<StartMenuAssets>();
    }

    // 场景 1：游戏
    static void Game() {
        MainCamera();

        // 预制体
        GameObject boom = Prefab("boom", "Untagged", 0f);
        boom.AddComponent<DelayDestory>();
        GameObject warning = Prefab("warning", "Untagged", 0f);
        warning.AddComponent<DestoryObject>();
        GameObject shieldSmall = Prefab("shieldSmall", "ShieldSmall", 0.3f);
        GameObject shieldBig = Prefab("shieldBig", "ShieldBig", 0.4f);
        GameObject hole = Prefab("hole", "Untagged", 0f);
        hole.AddComponent<PaperBreak>().paperBreak = new AudioClip { name = "paperBreak" };
        AudioClip soundBoom = new AudioClip { name = "boom" };

        List<GameObject> enemies = new List<GameObject>();
        // There is one enemy prefab per bullet type, in this order: Enemies[0] fires BulletSmall,
        // [1] fires BulletSharp and [2] fires BulletNoise.
        foreach (GameObject bullet in new[] { Bullet<BulletSmall>(boom, soundBoom), Bullet<BulletSharp>(boom, soundBoom), Bullet<BulletNoise>(boom, soundBoom) }) {
            GameObject enemyObject = Prefab("enemy", "Enemy", 0.5f);
            EnemyBasic enemy = enemyObject.AddComponent<EnemyBasic>();
            enemy.rb2d = enemyObject.AddComponent<Rigidbody2D>();
            enemy.bullet = bullet;
            enemy.boom = boom;
            enemy.warning = warning;
            enemy.shieldSmall = shieldSmall;
            enemy.shieldBig = shieldBig;
            enemy.soundBoom = soundBoom;
            enemies.Add(enemyObject);
        }

        // 游戏控制器
        GameObject controllerObject = new GameObject("GameController") { tag = "GameController" };
        GameController controller = controllerObject.AddComponent<GameController>();
        controller.Enemies = enemies;
        controller.Holes = new List<GameObject> { hole };
        controller.scoreText = new GameObject("Score").AddComponent<Text>();
        controller.overScore = new GameObject("OverScore").AddComponent<Text>();
        controller.gameOver = new GameObject("GameOver").AddComponent<Canvas>();
        // The game-over buttons are on this canvas, so they can be clicked only while it is
        // enabled.
        controller.gameOver.gameObject.AddComponent<GameOverMenuAssets>();
        controller.backgroundMusic = controllerObject.AddComponent<AudioSource>();

        // 玩家
        GameObject player = new GameObject("Player") { tag = "Player" };
        PlayerController ship = player.AddComponent<PlayerController>();
        ship.rb2d = player.AddComponent<Rigidbody2D>();
        player.AddComponent<CircleCollider2D>().radius = 0.4f;
        ship.spriteRenderer = player.AddComponent<SpriteRenderer>();
        ship.status = new GameObject("Status").AddComponent<Canvas>();
        ship.status.transform.position = new Vector3(0f, 0.8f, 0f);
        ship.healthBar = Bar("HealthBar");
        ship.shieldBar = Bar("ShieldBar");
        ship.shield = new GameObject("Shield").AddComponent<Canvas>();
        ship.shield.gameObject.AddComponent<PlayerFollower>().player = player;
        ship.boom = boom;
        ship.powerUp = new AudioClip { name = "powerUp" };
        ship.gameController = controller;
    }

    static void MainCamera() {
        // Camera.main finds the camera by this tag. Centred at x and y 0 with size 5, screen point
        // (640, 360) maps to world (0, 0).
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
    }

    static GameObject Prefab(string name, string tag, float radius) {
        GameObject prefab = Engine.Prefab(name);
        prefab.tag = tag;
        prefab.AddComponent<SpriteRenderer>();
        // Boom, warning and hole get no collider, so physics never sends them trigger messages.
        if (radius > 0f) {
            prefab.AddComponent<CircleCollider2D>().radius = radius;
        }
        return prefab;
    }

    // 三种子弹的字段同名
    static GameObject Bullet<T>(GameObject boom, AudioClip soundBoom) where T : MonoBehaviour, new() {
        GameObject prefab = Prefab(typeof(T).Name, "Bullet", 0.15f);
        // dynamic is used because the three bullet classes share these field names but no common
        // declared type. A class lacking one of the fields fails at run time with a binder
        // exception.
        dynamic bullet = prefab.AddComponent<T>();
        bullet.rb2d = prefab.AddComponent<Rigidbody2D>();
        bullet.boom = boom;
        bullet.soundBoom = soundBoom;
        return prefab;
    }

    static Image Bar(string name) {
        GameObject bar = new GameObject(name);
        // The RectTransform replaces the default Transform, and Image.rectTransform casts to it.
        bar.AddComponent<RectTransform>();
        return bar.AddComponent<Image>();
    }
}
