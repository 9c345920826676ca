using UnityEngine;

/// <summary>
/// A saw that rolls from its start point across the screen and frees its pool slot past the far
/// edge.
/// </summary>
public class ObsticleSawMillScript : MonoBehaviour {

    private int direction;
    private float speed;
    private float delay;
    private float farEdge;

    public void StartSawMovement(int direction, float speed, Vector3 start, float delay) {
        this.direction = direction;
        this.speed = speed;
        this.delay = delay;
        farEdge = Mathf.Abs(start.x);
        transform.position = start;
    }

    public void KillSaw() {
        gameObject.SetActive(false);
    }

    void Update() {
        if (delay > 0) {
            delay -= Time.deltaTime;
            return;
        }

        // Same units as the runner: speed * 10 a second.
        transform.Translate(Vector3.right * speed * direction * Time.deltaTime * 10);

        if (transform.position.x * direction > farEdge) {
            gameObject.SetActive(false);
        }
    }
}
