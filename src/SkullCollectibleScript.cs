using UnityEngine;

public class SkullCollectibleScript : MonoBehaviour {

    /// <summary>
    /// Puts the skull back in its pool.
    /// </summary>
    public void KillCollectible() {
        gameObject.SetActive(false);
    }
}
