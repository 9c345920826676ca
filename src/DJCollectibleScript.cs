using UnityEngine;

public class DJCollectibleScript : MonoBehaviour {

    /// <summary>
    /// Puts the token back in its pool.
    /// </summary>
    public void KillCollectible() {
        gameObject.SetActive(false);
    }
}
