using UnityEngine;

/// <summary>
/// The creature walks across the screen and deactivates itself past the far edge; ObsticleManager
/// spawns no new layout until then.
/// </summary>
public class ObsticleZubastikScript : MonoBehaviour {

    private int direction;
    private float speed;
    private float farEdge;

    public void StartZuybastikMovement(int direction, float speed, Vector3 start) {
        this.direction = direction;
        this.speed = speed;
        farEdge = Mathf.Abs(start.x);
        transform.position = start;
    }

    void Update() {
        transform.Translate(Vector3.right * speed * direction * Time.deltaTime * 10);

        if (transform.position.x * direction > farEdge) {
            gameObject.SetActive(false);
        }
    }
}
