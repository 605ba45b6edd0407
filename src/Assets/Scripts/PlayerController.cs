/*
 * Steers the player toward the mouse cursor and tracks health and shield. Each physics step it
 * moves and rescales the status bars, counts down invincibility, and ends the game when health
 * reaches zero. It then eases a normalized speed vector toward the cursor and sets the rigidbody
 * velocity from it. Shield pickups arrive through trigger contact. Enemies and bullets call Hurt,
 * which spends shield before health and starts a short, blinking invincibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {
    // 定义玩家状态类
    public class PlayerStatus {
        public float health = 100f;
        public float shield = 0f;
        /// <summary>
        /// Seconds of invincibility left. The flag gates Hurt and is cleared when this reaches
        /// zero.
        /// </summary>
        public float invensibleTime = 0f;
        public bool invensible = false;
    }

    // 初始化状态
    private PlayerStatus playerStatus = new PlayerStatus();


    // 刚体，用于控制角色
    public Rigidbody2D rb2d;
    public float maxSpeed = 5f;
    public float acceleration = 5f;
    // 爆炸物
    public GameObject boom;
    private Quaternion targetRotation;
    private Vector2 currentSpeedVector = Vector2.zero;
    private Vector2 targetSpeedVector = Vector2.zero;
    private Vector2 direction = Vector2.zero;
    
    public GameController gameController;
    
    // 状态显示
    public Canvas status;
    // 护盾显示
    public Canvas shield;
    // 玩家精灵，更新受击状态
    public SpriteRenderer spriteRenderer;
    private Vector3 offset = Vector3.zero;
    // 增益音效
    public AudioClip powerUp;


    // 血条
    public Image healthBar;
    private float healthBarWidth;
    // 护盾条
    public Image shieldBar;
    private float shieldBarWidth;
    // 无敌时间
    // 无敌持续时间
    private float invensibleTimer = 0f;
    private float invensibleDuration = 0.1f;

    /// <summary>
    /// 产生增益状态效果。
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision){
        if (collision.gameObject.tag == "ShieldSmall") {
            // 如果没有护盾
            if (playerStatus.shield <= 0) {
                shield.enabled = true;
            }
            // 增加护盾
            playerStatus.shield += 20;
            // Shield is capped at 100, the value the shield bar shows as full.
            if (playerStatus.shield > 100) {
                playerStatus.shield = 100;
            }
            // 销毁增益
            Destroy(collision.gameObject);
            // 增益音效
            AudioSource.PlayClipAtPoint(powerUp, transform.position);
        } else if (collision.gameObject.tag == "ShieldBig") {
            // 如果没有护盾
            if (playerStatus.shield <= 0) {
                shield.enabled = true;
            }
            // 增加护盾
            playerStatus.shield += 50;
            if (playerStatus.shield > 100) {
                playerStatus.shield = 100;
            }
            // 销毁增益
            Destroy(collision.gameObject);
            // 增益音效
            AudioSource.PlayClipAtPoint(powerUp, transform.position);
        }
    }

    /// <summary>
    /// 表现Hurt效果，受击效果。
    /// </summary>
    public void Hurt(float damage){
        // 无敌判定
        if (playerStatus.invensible) {
            // Hits during invincibility are ignored entirely. Any hit that gets past here starts
            // 0.5 s of invincibility, even one the shield fully absorbs.
            return;
        }
        // 有没有护盾
        if (playerStatus.shield <= 0) {
            // 没有护盾，血减
            playerStatus.health -= damage;
        } else {
            // If this takes the shield to zero or below, the overflow comes out of health: shield
            // 20 and damage 40 leave shield at -20, so health drops by 20 and the shield resets to
            // 0.
            playerStatus.shield -= damage;
            // 护盾破坏就扣血
            // 护盾都扣掉了
            if (playerStatus.shield <= 0) {
                // 扣血
                playerStatus.health += playerStatus.shield;
                playerStatus.shield = 0;
                shield.enabled = false;
            }
        }

        // 玩家获得无敌时间
        StartInvensible(0.5f);
    }

    /// <summary>
    /// 开始无敌状态。
    /// 变透明。
    /// </summary>
    private void StartInvensible(float time) {
        playerStatus.invensible = true;
        playerStatus.invensibleTime = time;
        // 玩家部分展示透明
        Color color = spriteRenderer.color;
        color.a = 0.5f;
        spriteRenderer.color = color;
    }

    /// <summary>
    /// 无敌状态倒计时。
    /// 闪烁。
    /// </summary>
    private void InvensibleCountDown(float time) {
        playerStatus.invensibleTime -= time;
        invensibleTimer += Time.deltaTime;
        // 玩家透明闪烁
        if (invensibleTimer >= invensibleDuration) {
            invensibleTimer = 0;
            Color color = spriteRenderer.color;
            // Alpha is only ever set to exactly 0.5 or 1, so this exact comparison toggles between
            // the two every invensibleDuration seconds.
            if (color.a == 0.5f) {
                color.a = 1f;
            } else {
                color.a = 0.5f;
            }
            spriteRenderer.color = color;
        }
        // 恢复状态
        if (playerStatus.invensibleTime <= 0) {
            playerStatus.invensibleTime = 0;
            playerStatus.invensible = false;
            // 恢复不透明
            Color color = spriteRenderer.color;
            color.a = 1f;
            spriteRenderer.color = color;
        }
    }

    // Start is called before the first frame update
    void Start() {
        // 记录血条原始长度
        healthBarWidth = healthBar.rectTransform.localScale.x;
        // The bars are scaled from these widths by value / 100, so 50 health shows half the health
        // bar.
        shieldBarWidth = shieldBar.rectTransform.localScale.x;
        shield.enabled = false;
        // 记录与玩家的相对距离
        offset = status.transform.position - transform.position;
    }

    // Update to physic engine frame
    void FixedUpdate() {
        // 血条始终处于player正上方
        status.transform.position = transform.position + offset;
        // 血条更新
        healthBar.rectTransform.localScale = new Vector3(healthBarWidth * playerStatus.health / 100f, healthBar.rectTransform.localScale.y, healthBar.rectTransform.localScale.z);
        // 护盾显示状态
        shieldBar.rectTransform.localScale = new Vector3(shieldBarWidth * playerStatus.shield / 100f, shieldBar.rectTransform.localScale.y, shieldBar.rectTransform.localScale.z);

        // 玩家无敌时间，更新一次
        if (playerStatus.invensible) {
            InvensibleCountDown(Time.deltaTime);
        }

        // 玩家生命条不足 -> 死亡
        if (playerStatus.health <= 0) {
            // 游戏结束
            gameController.GameOver();
            // 血量显示
            status.enabled = false;
            // 玩家爆炸
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so the rest of this step still runs.
            // Hiding the sprite and disabling the script stop any later visible updates and
            // FixedUpdate calls.
            spriteRenderer.enabled = false;
            enabled = false;
            Instantiate(boom, transform.position, transform.rotation);
        }
        
        // 鼠标方向
        direction = Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10)) - transform.position;
        // 不偏出
        if (direction.magnitude < 0.1f) {
            // Within 0.1 of the cursor the target speed is zero, so the player comes to rest
            // there.
            targetSpeedVector = Vector2.zero;
        } else {
            targetSpeedVector = direction.normalized;
        }

        if (direction.magnitude < 1) {
            // Inside one unit, the target is scaled by the distance squared: 0.5 away gives 0.25
            // of full speed, which slows the approach.
            targetSpeedVector *= Mathf.Pow(direction.magnitude, 2);
        }

        // 速度控制
        Vector2 err = targetSpeedVector - currentSpeedVector;
        // Each call moves the speed vector toward the target by at most acceleration / maxSpeed ×
        // step. That is 5 / 5 × 0.02 = 0.02, so going from rest to full speed takes about 50
        // steps, or 1 s, with a 0.02 s fixed step. When the gap is smaller than one increment, the
        // vector snaps to the target.
        if (err.magnitude < acceleration / maxSpeed * Time.deltaTime) {
            currentSpeedVector = targetSpeedVector;
        } else {
            currentSpeedVector += (targetSpeedVector - currentSpeedVector).normalized
                * acceleration / maxSpeed * Time.deltaTime;
        }
        
        // Turning faces the current speed vector. It is skipped near the cursor, so the player
        // keeps its heading while at rest.
        if (direction.magnitude > 0.1f) {
            Turning();
        }

        // 刚体速度为当前动能 * max
        // 直接使用targetSpeedVector玩家静止时会产生j痕迹
        rb2d.velocity = currentSpeedVector * maxSpeed;
    }

    // 更新角色当前朝向
    void Turning() {
        // 默认朝向上x为右正，角度与x轴
        if (currentSpeedVector.x > 0) {
            // Angle is unsigned, so the sign follows x: moving right turns the top clockwise,
            // which is a negative z.
            transform.rotation = Quaternion.Euler(0f, 0f, -Vector2.Angle(Vector2.up, currentSpeedVector));
        } else {        
            transform.rotation = Quaternion.Euler(0f, 0f, Vector2.Angle(Vector2.up, currentSpeedVector));
        }
    }
}
