/*
 * Runs a round of play. It spawns single enemies at random points off screen, at an interval that
 * shrinks with play time. Every waveDuration seconds it drops a wave of enemies around a random
 * hole prefab. It keeps the score text, and on GameOver it raises the over flag, which enemies and
 * bullets poll so they can destroy themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/**
 * 游戏控制器。
 */ 
public class GameController : MonoBehaviour {
    // 开始后逐渐缩短，最高也不应该低于子弹寿命吧
    public float maxDuration = 5f;
    public float minDuration = 3f;
    // 阵列生成的间隔
    public float waveDuration = 40f;
    public List<GameObject> Enemies;
    // 阵列生成使用的位置点
    public List<GameObject> Holes;
    public Text scoreText;
    public Text overScore;
    public Canvas gameOver;
    // 游戏结束的标志
    public bool over = false;
    public AudioSource backgroundMusic;
    
    private float timer;
    private float waveTimer;
    private float playTime;
    private int score;

    public int getScore() {
        return score;
    }

    public void GainScore(int s) {
        score += s;
        scoreText.text = "Score: " + score.ToString();
    }

    public void GameOver() {
        over = true;
        gameOver.enabled = true;
        overScore.text = "Score: " + score.ToString();
        scoreText.enabled = false;
        backgroundMusic.Stop();
    }

    void LoadNextScene() {
        // Loads the scene that follows the active one in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    // Start is called before the first frame update
    void Start() {
        gameOver.enabled = false;
        Vector3 position = RandomOuterStartPosition();
        CreateEnemy(position);

        // Adding a score of 0 writes the first score text.
        GainScore(0);

        over = false;
    }

    // 控制运行游戏，使出现数量逐渐变多多
    void FixedUpdate() {
        // 游戏结束，一切停止
        if (over) {
            return;
        }

        timer += Time.deltaTime;
        playTime += Time.deltaTime;
        waveTimer += Time.deltaTime;
        
        // The interval is (max - min) / playTime + min, so at 10 s it is 3.2, and it tends toward
        // minDuration. Because timer and playTime start together, the first timed spawn comes at
        // about 3.56 s, where t = 2 / t + 3.
        if (timer >= ((maxDuration - minDuration) / playTime + minDuration)) {
            Vector3 position = RandomOuterStartPosition();
            CreateEnemy(position);
            timer = 0;
        }

        if (waveTimer >= waveDuration) {
            waveTimer = 0;
            CreateWave();
        }
    }

    // Enemy阵列
    // 一组阵列包括一个位置点与随分数增加的enemy
    void CreateWave() {
        Vector3 position = RandomInnerStartPosition();

        Instantiate(Holes[Random.Range(0, Holes.Count)], position, transform.rotation);

        // The enemy count is the base-4 log of the score, truncated: score 64 gives 3, 16 gives 2,
        // and scores 1 to 3 give none.
        int num = (int)Mathf.Log(score, 4);
        for (int i = 0; i < num; i++) {
            Instantiate(Enemies[Random.Range(0, Enemies.Count)], position, transform.rotation);
        }
    }

    // 创建敌人
    void CreateEnemy(Vector3 position) {
        Instantiate(Enemies[Random.Range(0, Enemies.Count)], position, transform.rotation);
    }

    Vector3 RandomOuterStartPosition() {
        // 随机设置一个屏幕外的位置
        Vector3 position = Vector3.zero;
        // The int Random.Range excludes its upper bound, so the side is 0 to 3: right, left, top
        // or bottom, each at a random point along that line.
        int num = Random.Range(0, 4);
        switch (num) {
            case 0:
                position = CreateX(12f);
                break;
            case 1:
                position = CreateX(-12f);
                break;
            case 2:
                position = CreateY(9f);
                break;
            case 3:
                position = CreateY(-9f);
                break;
        }

        return position;

    }
    Vector3 RandomInnerStartPosition() {
        Vector3 position = Vector3.zero;

        position.x = Random.Range(-8f, 8f);
        position.y = Random.Range(-4f, 4f);

        return position;
    }

    Vector3 CreateY(float y) {
        // 随机设置一个屏幕y轴两侧的位置
        Vector3 position = Vector3.zero;
        position.y = y;
        position.x = Random.Range(-12f, 12f);
        return position;
    }

    Vector3 CreateX(float x) {
        // 随机设置一个屏幕x轴两侧的位置
        Vector3 position = Vector3.zero;
        position.x = x;
        position.y = Random.Range(-9f, 9f);
        return position;
    }
}
