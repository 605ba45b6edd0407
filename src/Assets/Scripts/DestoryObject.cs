/*
 * Lets other scripts destroy this GameObject through a public call.
 */
using UnityEngine;

public class DestoryObject : MonoBehaviour
{
    public void destoryObject() {
        Destroy(gameObject);
    }
}
