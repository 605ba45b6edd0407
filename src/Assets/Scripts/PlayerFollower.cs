using UnityEngine;

public class PlayerFollower : MonoBehaviour
{
    public GameObject player;
    private Vector3 offset = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        // The offset is taken once and stays in world space; the player's rotation is not applied.
        offset = transform.position - player.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // 相当于绑定在一起，不会有执行早晚导致的卡顿效果
        transform.position = player.transform.position + offset;
    }
}
