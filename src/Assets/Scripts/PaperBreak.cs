using UnityEngine;

public class PaperBreak : MonoBehaviour
{
    public AudioClip paperBreak;

    // Start is called before the first frame update
    void Start()
    {
        // PlayClipAtPoint uses its own temporary source, so the sound plays on even if this object
        // is removed.
        AudioSource.PlayClipAtPoint(paperBreak, transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
