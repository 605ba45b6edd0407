/*
 * xUnit tests that drive the example's game scene through the headless engine. Each test starts
 * from a freshly built scene 1, moves time with Program.Wait, Engine.Step or Until, and places
 * prefab clones with Spawn. It then checks the bars, score text, scene contents and motion. The
 * helpers look objects up by tag on every use, so they follow the current scene even after a
 * restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/**
 * 每个测试从示例搭好的游戏场景开始，飞船在原点，鼠标在屏幕中央。
 */
public class GameTests {

    /// <summary>
    /// This runs before every test, since xUnit makes a new instance for each one. The seed fixes
    /// spawn positions, and the centred mouse maps to world (0, 0), where the ship starts.
    /// </summary>
    public GameTests() {
        Scenes.Register();
        Random.InitState(7);
        Input.mousePosition = new Vector3(640f, 360f, 0f);
        SceneManager.LoadScene(1);
        // The first step drops the previous test's scene and builds scene 1 at its end; the second
        // step runs every Start.
        Program.Wait(0.04f);
    }

    static GameController Controller => GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    static PlayerController Ship => GameObject.FindGameObjectWithTag("Player")?.GetComponent<PlayerController>();
    static float HealthBar => Ship.healthBar.rectTransform.localScale.x;
    static float ShieldBar => Ship.shieldBar.rectTransform.localScale.x;
    static EnemyBasic Enemy => Controller.Enemies[0].GetComponent<EnemyBasic>();
    static GameObject[] Bullets => GameObject.FindGameObjectsWithTag("Bullet");

    static GameObject Spawn(GameObject prefab, float x, float y) => Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity);
    static GameObject BulletPrefab<T>() => Controller.Enemies.Select(e => e.GetComponent<EnemyBasic>().bullet).First(b => b.GetComponent<T>() != null);
    /// <summary>
    /// Returns false once the object has left the scene at the end of a step. GameObjects are
    /// checked through their transform.
    /// </summary>
    static bool Alive(Component c) => Object.FindObjectsOfType<Component>().Contains(c);
    static Vector2 ToShip(Component c) => Ship.transform.position - c.transform.position;

    static void Until(Func<bool> done) {
        // Runs at most 1000 steps (20 s), so a condition that never holds lets the next assertion
        // fail instead of hanging.
        for (int i = 0; i < 1000 && !done(); i++) {
            Engine.Step();
        }
    }

    // 物体顶端的朝向
    static Vector2 Heading(Transform t) {
        // For a pure z rotation by θ, z = sin(θ/2) and w = cos(θ/2), so a = θ. Local up (0, 1)
        // turned by θ is (−sin θ, cos θ); for example, 90° gives (−1, 0).
        double a = 2 * Math.Atan2(t.rotation.z, t.rotation.w);
        return new Vector2((float)-Math.Sin(a), (float)Math.Cos(a));
    }

    static bool Quits() {
        bool quit = false;
        Action quitting = () => quit = true;
        // The handler is subscribed only around the click, so handlers do not pile up across
        // tests. The result stays false when no Quit button is showing.
        Application.quitting += quitting;
        Program.Click("Quit");
        Application.quitting -= quitting;
        return quit;
    }

    // 两个敌人 0.6 秒先后撞上飞船，各扣 80
    static void Die() {
        // The enemy is placed on the ship's start point, so the trigger fires on the next step.
        Spawn(Controller.Enemies[0], 0f, 0f);
        Program.Wait(0.6f);
        Spawn(Controller.Enemies[0], 0f, 0f);
        Program.Wait(0.1f);
    }

    [Fact]
    public void StartMenuQuitsOrStartsTheGame() {
        SceneManager.LoadScene(0);
        // One step builds the menu, and a click needs only its enabled canvas, not Start.
        Program.Wait(0.02f);
        Assert.True(Quits());
        Assert.True(Program.Click("StartGame"));
        Program.Wait(0.04f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Ship);
        Assert.Equal("Score: 0", Controller.scoreText.text);
    }

    [Fact]
    public void GameOverMenuRestartsAFreshGameOrQuits() {
        // While the game is playing, neither menu canvas is showing, so both clicks find nothing.
        Assert.False(Program.Click("Restart"));
        Assert.False(Quits());
        Die();
        Assert.True(Quits());
        Assert.True(Program.Click("Restart"));
        Program.Wait(0.04f);
        Assert.False(Controller.gameOver.enabled);
        Assert.Equal("Score: 0", Controller.scoreText.text);
        Assert.Equal(1f, HealthBar);
    }

    [Fact]
    public void ShipFollowsTheMouseAndComesToRest() {
        // 不出敌人，只看飞船
        Controller.enabled = false;
        Object.Destroy(GameObject.FindGameObjectWithTag("Enemy"));
        Input.mousePosition = new Vector3(1000f, 600f, 0f);
        // On the 1280×720 view, screen (1000, 600) gives x = (2·1000/1280 − 1)·5·16/9 = 5 and y =
        // (2·600/720 − 1)·5 ≈ 3.33.
        Vector2 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // 1 秒加到满速，满速是每秒 maxSpeed
        Program.Wait(1.2f);
        Assert.Equal(Ship.maxSpeed, Ship.rb2d.velocity.magnitude, 3);
        Assert.True(Vector2.Angle(Heading(Ship.transform), target) < 1f);
        Program.Wait(4f);
        Assert.True((target - (Vector2)Ship.transform.position).magnitude < 0.1f);
        Assert.Equal(0f, Ship.rb2d.velocity.magnitude);
        // 血条在上方，护盾画布跟着飞船
        Assert.True((Ship.status.transform.position - Ship.transform.position - new Vector3(0f, 0.8f, 0f)).magnitude < 1e-4f);
        Assert.True((Ship.shield.transform.position - Ship.transform.position).magnitude < 1e-4f);
    }

    [Fact]
    public void BulletHurtsTheShipOnceInItsInvincibleTime() {
        Object.Destroy(GameObject.FindGameObjectWithTag("Enemy"));
        BulletSmall bullet = Spawn(BulletPrefab<BulletSmall>(), 2f, 0f).GetComponent<BulletSmall>();
        Program.Wait(0.3f);
        // Together with the 0.8 check below, this expects BulletSmall's Damage to be 20 and the
        // second bullet to do no harm.
        Assert.Equal(1f - bullet.Damage / 100f, HealthBar, 3);
        Assert.False(Alive(bullet));
        Spawn(BulletPrefab<BulletSmall>(), 2f, 0f);
        Program.Wait(0.2f);
        Assert.Equal(0.8f, HealthBar, 3);
        Program.Wait(0.3f);
        // Spawned 0.5 s after the second bullet, this one is expected to hurt the ship again.
        Spawn(BulletPrefab<BulletSmall>(), 2f, 0f);
        Program.Wait(0.3f);
        Assert.Equal(0.6f, HealthBar, 3);
        // 爆炸 0.5 秒后消失
        Assert.NotEmpty(Object.FindObjectsOfType<DelayDestory>());
        Program.Wait(0.5f);
        Assert.Empty(Object.FindObjectsOfType<DelayDestory>());
    }

    [Fact]
    public void ShieldPickUpsGuardTheShipUpToFull() {
        GameObject small = Spawn(Enemy.shieldSmall, 0f, 0f);
        Program.Wait(0.06f);
        // Three steps let the pick-up touch the ship and apply; a small pick-up gives a fifth of
        // the bar.
        Assert.Equal(0.2f, ShieldBar, 3);
        Assert.True(Ship.shield.enabled);
        Assert.False(Alive(small.transform));
        // 40 的伤害先扣护盾 20，余下扣血
        Spawn(BulletPrefab<BulletSharp>(), 2f, 0f);
        Program.Wait(0.3f);
        Assert.Equal(0f, ShieldBar);
        Assert.Equal(0.8f, HealthBar, 3);
        Assert.False(Ship.shield.enabled);
        Spawn(Enemy.shieldBig, 0f, 0f);
        Program.Wait(0.06f);
        Assert.Equal(0.5f, ShieldBar, 3);
        Spawn(Enemy.shieldBig, 0f, 0f);
        Spawn(Enemy.shieldSmall, 0f, 0f);
        Program.Wait(0.06f);
        // 0.5 + 0.5 + 0.2 would be 1.2, so the bar is expected to stop at full.
        Assert.Equal(1f, ShieldBar, 3);
    }

    [Fact]
    public void DeathEndsTheGameOnTheGameOverCanvas() {
        // A stray bullet is placed far from the ship, so clearing bullets at game over is checked
        // too.
        Spawn(BulletPrefab<BulletNoise>(), -8f, 4f);
        Die();
        Assert.True(Controller.gameOver.enabled);
        Assert.Equal("Score: 0", Controller.overScore.text);
        Assert.False(Controller.scoreText.enabled);
        Assert.False(Controller.backgroundMusic.isPlaying);
        Assert.Null(Ship);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Empty(Bullets);
    }

    [Fact]
    public void EnemiesComeInFromOffScreenBehindAWarning() {
        // 间隔 (max - min) / 游戏时间 + min 逐渐缩短
        Controller.maxDuration = 2f;
        Controller.minDuration = 1f;
        Program.Wait(0.02f);
        Vector3 enemy = GameObject.FindGameObjectWithTag("Enemy").transform.position;
        Vector3 warning = Object.FindObjectsOfType<DestoryObject>().Single().transform.position;
        // The view of size 5 at 16:9 spans about ±8.89 by ±5. Enemies are expected to start
        // outside it, while warnings sit exactly on the ±8.5 or ±4.5 lines inside it.
        Assert.True(Math.Abs(enemy.x) > 8.9f || Math.Abs(enemy.y) > 5f);
        Assert.True(Math.Abs(warning.x) == 8.5f || Math.Abs(warning.y) == 4.5f);
        Program.Wait(1f);
        Assert.Empty(Object.FindObjectsOfType<DestoryObject>());

        List<float> spawned = new List<float>();
        // count starts at 1 for the enemy already present and follows drops too, so only a rise is
        // recorded as a spawn.
        for (int count = 1; spawned.Count < 3 && Time.timeSinceLevelLoad < 10f; ) {
            Engine.Step();
            int now = GameObject.FindGameObjectsWithTag("Enemy").Length;
            if (now > count) {
                spawned.Add(Time.timeSinceLevelLoad);
            }
            count = now;
        }
        Assert.Equal(3, spawned.Count);
        Assert.True(spawned[2] - spawned[1] < spawned[1] - spawned[0]);
    }

    [Fact]
    public void EnemyAtItsPointTurnsToTheShipAndFiresEveryDuration() {
        EnemyBasic enemy = GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyBasic>();
        enemy.bulletNum = 2;
        Until(() => Bullets.Length > 0);
        Assert.Equal(2, Bullets.Length);
        Assert.Equal(0f, enemy.rb2d.velocity.magnitude);
        Assert.True(Vector2.Angle(Heading(enemy.transform), ToShip(enemy)) < 1f);
        HashSet<GameObject> fired = new HashSet<GameObject>(Bullets);
        // 75 steps is 1.5 s. The set keeps bullets that are destroyed meanwhile, so a total of 4
        // means exactly one more volley of two.
        for (int i = 0; i < 75; i++) {
            Engine.Step();
            fired.UnionWith(Bullets);
        }
        Assert.Equal(4, fired.Count);
    }

    [Fact]
    public void BulletFromOneEnemyDestroysAnotherForScoreButRammingScoresNothing() {
        // The rammer costs health, scores nothing and disappears, leaving only the first enemy.
        Spawn(Controller.Enemies[0], 0f, 0f);
        Program.Wait(0.06f);
        Assert.Equal(1f - Enemy.Damage / 100f, HealthBar, 3);
        Assert.Equal("Score: 0", Controller.scoreText.text);
        Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));

        EnemyBasic shooter = GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyBasic>();
        Until(() => Bullets.Length > 0);
        GameObject bullet = Bullets[0];
        // Once the bullet is past one unit, the new enemy (radius 0.5, like the shooter) cannot
        // touch the shooter.
        Until(() => ((Vector2)(bullet.transform.position - shooter.transform.position)).magnitude > 1f);
        EnemyBasic other = Spawn(Controller.Enemies[1], bullet.transform.position.x, bullet.transform.position.y).GetComponent<EnemyBasic>();
        Program.Wait(0.04f);
        Assert.False(Alive(bullet.transform));
        Assert.False(Alive(other));
        Assert.True(Alive(shooter));
        Assert.Equal("Score: " + other.score, Controller.scoreText.text);
        // 自己的子弹离开后，发射的敌人也能被子弹击毁
        Spawn(shooter.bullet, shooter.transform.position.x, shooter.transform.position.y);
        Program.Wait(0.04f);
        Assert.False(Alive(shooter));
        Assert.Equal("Score: " + (other.score + shooter.score), Controller.scoreText.text);
    }

    [Fact]
    public void BulletsHomeGoStraightOrWobbleAndExpire() {
        Object.Destroy(GameObject.FindGameObjectWithTag("Enemy"));
        BulletSmall small = Spawn(BulletPrefab<BulletSmall>(), -8f, 4f).GetComponent<BulletSmall>();
        BulletSharp sharp = Spawn(BulletPrefab<BulletSharp>(), 8f, 4f).GetComponent<BulletSharp>();
        BulletNoise noise = Spawn(BulletPrefab<BulletNoise>(), 0f, -4.5f).GetComponent<BulletNoise>();
        // The Last copies get zero life, so their expiry can be tested apart from the others.
        BulletSmall smallLast = Spawn(BulletPrefab<BulletSmall>(), -8f, -4f).GetComponent<BulletSmall>();
        BulletSharp sharpLast = Spawn(BulletPrefab<BulletSharp>(), 8f, -4f).GetComponent<BulletSharp>();
        BulletNoise noiseLast = Spawn(BulletPrefab<BulletNoise>(), -8f, 0f).GetComponent<BulletNoise>();
        smallLast.life = sharpLast.life = noiseLast.life = 0f;
        // 飞船向上走
        Input.mousePosition = new Vector3(640f, 600f, 0f);
        float wobble = 0f;
        for (int i = 0; i < 20; i++) {
            Engine.Step();
            // Tracks the largest angle over 20 steps (0.4 s) between the noise bullet's velocity
            // and the line to the ship.
            wobble = Math.Max(wobble, Vector2.Angle(noise.rb2d.velocity, ToShip(noise)));
        }
        Assert.True(Vector2.Angle(small.rb2d.velocity, ToShip(small)) < 3f);
        // (−8, −4) points from the spawn point to the origin, where the ship was; the sharp bullet
        // keeps that line even though the ship moves up.
        Assert.True(Vector2.Angle(sharp.rb2d.velocity, new Vector2(-8f, -4f)) < 0.01f);
        Assert.InRange(wobble, 5f, 46f);

        // 穿刺子弹到寿命就消失，其余的再过 5 秒
        Assert.False(Alive(sharpLast));
        Assert.True(Alive(smallLast) && Alive(noiseLast));
        Program.Wait(5f);
        Assert.False(Alive(smallLast) || Alive(noiseLast));
        Assert.False(Controller.over);
    }

    [Fact]
    public void WaveOpensAHoleWithEnemiesByScore() {
        Controller.waveDuration = 1f;
        Controller.GainScore(100);
        Until(() => Object.FindObjectsOfType<PaperBreak>().Length > 0);
        Vector3 hole = Object.FindObjectsOfType<PaperBreak>().Single().transform.position;
        Assert.True(Math.Abs(hole.x) <= 8f && Math.Abs(hole.y) <= 4f);
        // log4(100) 取整为 3
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Enemy").Count(e => ((Vector2)(e.transform.position - hole)).magnitude < 0.01f));
    }
}
