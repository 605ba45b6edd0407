/*
 * An enemy that flies from its spawn point to a random target on screen, then aims and fires at
 * the player, and from time to time moves to a new spot. FixedUpdate picks the mode from two
 * flags: ready means aiming and firing, shuffle means flying to a new random point, and neither
 * means the first approach. Each arrival sets ready. While the enemy is off screen, a warning
 * marker stays clamped to the screen edge; it is removed once the enemy enters the screen or the
 * game ends. Player bullets destroy it for score, with a chance of a shield drop. Touching the
 * player destroys it and hurts the player.
 */
using UnityEngine;

/**
 * 基本敌人。
 */ 
public class EnemyBasic : MonoBehaviour {

    public Rigidbody2D rb2d;
    // 子弹
    public GameObject bullet;
    public int score = 1;
    public int bulletNum = 1;
    // 爆炸
    public GameObject boom;
    // 靠近速度
    public float speed = 500f;
    // 发射间隔
    public float duration = 1f;
    public float Damage = 80f;
    // 警告
    public GameObject warning;
    // 护盾
    public GameObject shieldSmall;
    public GameObject shieldBig;
    // 音效
    public AudioClip soundBoom;

    private Vector2 distance = Vector2.zero;
    private Vector2 direction = Vector2.zero;
    // 目标位置与重新排列的位置
    private Vector2 endPosition = Vector2.zero;
    /// <summary>
    /// endPosition is set once in Start, and shufflePosition is rerolled each time a shuffle
    /// starts. Both fall within x ±5 and y ±3.
    /// </summary>
    private Vector2 shufflePosition = Vector2.zero;
    private GameController gameController;
    private GameObject displayedWarning;
    // 用于判断是否靠近
    private bool ready = false;
    // 开火器
    private float timer;
    private GameObject player;
    // 开火后不能碰撞
    private bool firing = false;
    // 重新排列
    private bool shuffle = false;
    /// <summary>
    /// Each volley adds the current score, and the total is never reset. Once it passes 1000, every
    /// later volley starts a new shuffle. At score 50 the first shuffle comes on the 21st volley;
    /// at score 0 it never comes.
    /// </summary>
    private int fireCounter = 0;
    // 警告显示
    private bool warningDisplay = true;

    void OnTriggerEnter2D(Collider2D collision){
        // 碰撞子弹自己销毁，得分
        if (collision.gameObject.tag == "Bullet" && !firing) {
            Destroy(collision.gameObject);
            // 实例化爆炸
            Instantiate(boom, transform.position, transform.rotation);
            // 销毁自己
            Destroy(gameObject);

            gameController.GainScore(score);

            // Drop chances: below 0.05 gives a small shield (5%), above 0.99 gives a big one
            // (about 1%), and anything else drops nothing.
            float prob = Random.Range(0.0f, 1.0f);
            if (prob < 0.05) {
                Instantiate(shieldSmall, transform.position, Quaternion.identity);
            } else if (prob > 0.99) {
                Instantiate(shieldBig, transform.position, Quaternion.identity);
            }

            // 爆炸音效
            AudioSource.PlayClipAtPoint(soundBoom, transform.position);
        } else if (collision.gameObject.tag == "Player") {
            // 碰撞玩家自己销毁，不得分
            Destroy(gameObject);
            // 实例化爆炸
            Instantiate(boom, transform.position, transform.rotation);
            // 玩家扣血
            collision.gameObject.GetComponent<PlayerController>().Hurt(Damage);

            // 爆炸音效
            AudioSource.PlayClipAtPoint(soundBoom, transform.position);
        }
    }

    private void OnTriggerExit2D(Collider2D collision){
        // firing is set when a volley goes out and cleared here when a Bullet-tagged collider
        // leaves. Bullet contacts are ignored in between.
        if (collision.gameObject.tag == "Bullet" && firing) {
            // 脱离就不继续这一段，下一个从新的计算碰撞
            firing = false;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        endPosition.x = Random.Range(-5f, 5f);
        endPosition.y = Random.Range(-3f, 3f);

        player = GameObject.FindGameObjectWithTag("Player");
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        DisplayWarning();
    }

    void FixedUpdate()
    {
        // 游戏结束，销毁自己
        if (gameController.over) {
            Destroy(gameObject);
            if (warningDisplay) {
                // The marker is removed only while warningDisplay is set, so it is not destroyed a
                // second time after Moving has already removed it.
                displayedWarning.GetComponent<DestoryObject>().destoryObject();
            }
            return;
        }
        if (ready) {
            Targeting(player);
        } else if (shuffle) {
            Shuffling(shufflePosition);
        } else {
            Moving(endPosition);
        }
    }

    void Shuffling(Vector2 position) {
        distance = position - (Vector2)transform.position;
        if (distance.magnitude < 0.1f) {
            transform.position = position;
            shuffle = false;
            ready = true;
            rb2d.velocity = Vector2.zero;
            return;
        }

        direction = distance.normalized;
        if (distance.magnitude < 1) {
            direction *= Mathf.Pow(direction.magnitude, 2);
        }

        Turning();

        rb2d.velocity = direction * speed * Time.deltaTime;
    }

    // 射击并延迟射击
    void Targeting(GameObject player) {
        direction = (player.transform.position - transform.position).normalized;

        Turning();

        timer += Time.deltaTime;
        // timer advances only while aiming, so the first volley comes duration seconds after
        // arrival, and the count restarts after each volley.
        if (timer >= duration) {

            // 开火以后不能碰
            firing = true;

            for (int i = 0; i < bulletNum; i++) {
                Fire();
            }
            timer = 0;
            fireCounter += gameController.getScore();
            // Leaving ready for shuffle stops firing until the enemy reaches shufflePosition,
            // where Shuffling sets ready again.
            if (fireCounter > 1000) {
                shuffle = true;
                ready = false;
                shufflePosition.x = Random.Range(-5f, 5f);
                shufflePosition.y = Random.Range(-3f, 3f);
            }
        }
    }

    void Fire() {
        Instantiate(bullet, transform.position, transform.rotation);
    }

    // 地板式总体运动
    void Moving(Vector2 position){
        // 超出屏幕会给出提示
        if (transform.position.x < 10f && transform.position.x > -10f
            && transform.position.y < 6f && transform.position.y > -6f) {
            // Bounds of ±10 by ±6 count as on screen. The marker is destroyed the first time the
            // enemy is inside them, and the flag keeps that from happening again.
            if (warningDisplay) {
                displayedWarning.GetComponent<DestoryObject>().destoryObject();
                warningDisplay = false;
            }
        } else {
            MoveWarning();
        }

        distance = position - (Vector2)transform.position;
        // Within 0.1 of the target the enemy snaps there, stops, and starts aiming on the next
        // step.
        if (distance.magnitude < 0.1f) {
            transform.position = position;
            ready = true;
            rb2d.velocity = Vector2.zero;
            return;
        }

        direction = distance.normalized;

        Turning();

        if (distance.magnitude < 1) {
            direction *= Mathf.Pow(direction.magnitude, 2);
        }

        rb2d.velocity = direction * speed * Time.deltaTime;
    }

    // 转向
    void Turning() {
        // 旋转使其顶端朝向运动方向
        if (direction.x > 0) {
            transform.rotation = Quaternion.Euler(0f, 0f, -Vector2.Angle(Vector2.up, direction));
        } else {        
            transform.rotation = Quaternion.Euler(0f, 0f, Vector2.Angle(Vector2.up, direction));
        }

    }

    /// <summary>
    /// Places the warning at the enemy's position clamped into x ±8.5 and y ±4.5; a spawn at (12,
    /// 3) gives (8.5, 3). MoveWarning repeats the clamp each step while the enemy is off screen.
    /// </summary>
    void DisplayWarning() {
        Vector3 t = transform.position;
        if (t.x < -8.5) {
            t.x = -8.5f;
        } else if (t.x > 8.5) {
            t.x = 8.5f;
        }

        if (t.y < -4.5) {
            t.y = -4.5f;
        } else if (t.y > 4.5) {
            t.y = 4.5f;
        }

        displayedWarning = Instantiate(warning, t, Quaternion.identity);
    }

    void MoveWarning() {
        Vector3 t = transform.position;
        if (t.x < -8.5) {
            t.x = -8.5f;
        } else if (t.x > 8.5) {
            t.x = 8.5f;
        }

        if (t.y < -4.5) {
            t.y = -4.5f;
        } else if (t.y > 4.5) {
            t.y = 4.5f;
        }
        displayedWarning.transform.position = t;
        
    }
}
