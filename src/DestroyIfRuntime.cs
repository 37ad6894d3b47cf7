/*
 * Removes its GameObject at Awake in any player build, keeping it only in the editor.
 */
using UnityEngine;

public class DestroyIfRuntime : MonoBehaviour {
    void Awake ()
    {
        if (!Application.isEditor) Destroy(gameObject);
    }
}
