/*
 * A homing bullet that weaves. Each physics step it aims at the Player-tagged object, bends that
 * heading sideways by a sine wave, turns its top along the result and sets the rigidbody velocity.
 * Touching the player calls Hurt and explodes it. An Enemy collider explodes it only after the
 * bullet has once left one. After life seconds it stops steering and coasts on its last velocity.
 * It is destroyed five seconds later, or at once when GameController.over is set.
 */
using UnityEngine;

/**
 * 扰动子弹。
 */ 
public class BulletNoise : MonoBehaviour {

    // 刚体，子弹
    public Rigidbody2D rb2d;

    // delta 方向小
    public float speed = 200f;
    private GameController gameController;
    private GameObject player;
    private Vector2 direction = Vector2.zero;
    private float timer;
    public float noiseDuration = 1f;
    public float life = 20f;
    public float Damage = 10f;
    // 爆炸
    public GameObject boom;
    // 发射不碰撞敌人，刚脱离不碰撞
    private bool firing = true;
    /// <summary>
    /// This is the sine phase in radians. Start moves it to a random value from 0 to 90, so bullets
    /// fired together weave out of step.
    /// </summary>
    private float offset = 45f;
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

        offset += Random.Range(-45f, 45f);
    }

    void FixedUpdate(){
        timer += Time.deltaTime;
        // 游戏结束，销毁自己
        if (gameController.over) {
            Destroy(gameObject);
            return;
        }
        if (timer < life) {
            // 追踪玩家并摆动
            Moving(player);
        } else if (timer > life + 5) {
            // 5秒之后还没碰撞就消失
            Destroy(gameObject);
            return;
        }
    }
    
    // 地板式总体运动
    void Moving(GameObject player){
        direction = (player.transform.position - transform.position).normalized;

        // (y, -x) is direction turned 90° clockwise. Adding it scaled by a sine in -1..1 bends the
        // heading by at most 45°: toward (0,1) with sine 1 gives (1,1), which normalizes to 45°
        // right.
        direction += new Vector2(direction.y, -direction.x) * Mathf.Sin(Time.timeSinceLevelLoad / noiseDuration + offset);

        direction = direction.normalized;

        Turning();

        // Time.deltaTime is the fixed step inside FixedUpdate, so this is a constant speed: 200 ×
        // 0.02 gives 4 units per second with a 0.02 s step.
        rb2d.velocity = direction * speed * Time.deltaTime;
    }

    // 转向
    void Turning() {
        // Bullet出生旋转使其顶端为玩家
        if (direction.x > 0) {
            transform.rotation = Quaternion.Euler(0f, 0f, -Vector2.Angle(Vector2.up, direction));
        } else {        
            transform.rotation = Quaternion.Euler(0f, 0f, Vector2.Angle(Vector2.up, direction));
        }
    }
}
