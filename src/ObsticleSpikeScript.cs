using UnityEngine;

/// <summary>
/// A spike that rises out of its slot and sinks back into the pool.
/// </summary>
public class ObsticleSpikeScript : MonoBehaviour {

    public float moveSpeed = 1200f;

    private float slotY;
    private float targetY;
    private bool lowering;

    public void RaiseSpikes(float height) {
        lowering = false;
        slotY = transform.position.y;
        targetY = slotY + height;
    }

    /// <summary>
    /// Goes back to the pool once it is down in its slot.
    /// </summary>
    public void LowerSpikes() {
        lowering = true;
        targetY = slotY;
    }

    void Update() {
        float y = transform.position.y;
        float step = moveSpeed * Time.deltaTime;

        if (Mathf.Abs(targetY - y) <= step) {
            y = targetY;
            if (lowering) {
                gameObject.SetActive(false);
            }
        }
        else {
            y += targetY > y ? step : -step;
        }

        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }
}
