/*
 * A bullet that flies straight. Start fixes a unit direction toward the Player-tagged object once,
 * and each physics step reapplies that velocity until life runs out, then destroys the bullet. It
 * is also destroyed as soon as GameController.over is set. It keeps the rotation it was spawned
 * with. Touching the player deals Damage and explodes it; an Enemy collider explodes it only after
 * firing has been cleared by leaving one.
 */
using UnityEngine;

/**
 * 穿刺子弹。
 */ 
public class BulletSharp : MonoBehaviour {

    // 刚体，子弹
    public Rigidbody2D rb2d;

    // 快速子弹，delta v维持，速度刻意调小
    public float speed = 550f;
    private GameController gameController;
    private GameObject player;
    private Vector2 direction = Vector2.zero;
    private float timer;
    public float life = 20f;
    public float Damage = 40f;
    // 爆炸
    public GameObject boom;
    // 发射不碰撞敌人，刚脱离不碰撞
    private bool firing = true;
    // 音效
    public AudioClip soundBoom;

    void OnTriggerEnter2D(Collider2D collision){
        if (collision.gameObject.tag == "Player") {
            // 碰到玩家
            collision.gameObject.GetComponent<PlayerController>().Hurt(Damage);

            // 实例化爆炸
            Instantiate(boom, transform.position, transform.rotation);
            // 销毁子弹
            Destroy(gameObject);
            // 爆炸音效
            AudioSource.PlayClipAtPoint(soundBoom, transform.position);
        } else if (!firing) {
            // 碰到敌人
            if (collision.gameObject.tag == "Enemy") {
                // 实例化爆炸
                Instantiate(boom, transform.position, transform.rotation);
                // 销毁子弹
                Destroy(gameObject);
                // 爆炸音效
                AudioSource.PlayClipAtPoint(soundBoom, transform.position);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision){
        if (collision.gameObject.tag == "Enemy" && firing) {
            // 脱离就不继续这一段，下一个从新的计算碰撞
            firing = false;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        // This is computed only once, so the bullet does not follow the player after it is
        // spawned.
        direction = (player.transform.position - transform.position).normalized;
    }

    void FixedUpdate(){
        timer += Time.deltaTime;
        // 游戏结束，销毁自己
        if (gameController.over) {
            Destroy(gameObject);
            return;
        }
        if (timer < life) {
            Moving(player);
        } else {
            // 结束生存就消失
            Destroy(gameObject);
            return;
        }
    }
    
    // 地板式总体运动
    void Moving(GameObject player){
        // The velocity is reassigned every step, so collisions cannot change the course. 550 ×
        // 0.02 gives 11 units per second with a 0.02 s fixed step.
        rb2d.velocity = direction * speed * Time.deltaTime;
    }
}
