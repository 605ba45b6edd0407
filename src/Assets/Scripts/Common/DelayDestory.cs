using UnityEngine;

public class DelayDestory : MonoBehaviour
{

    public float destoryTime = 0.5f;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Counted down per frame; the object goes on the first frame the remainder reaches zero or
        // less.
        destoryTime -= Time.deltaTime;
        if (destoryTime <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
