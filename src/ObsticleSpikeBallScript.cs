using UnityEngine;

/// <summary>
/// A ball on a rope that swings through the runner's path: on the long rope it must be jumped,
/// on the short rope it passes over a runner on the ground.
/// </summary>
public class ObsticleSpikeBallScript : MonoBehaviour {

    public Vector3 pivot = new Vector3(0, 1000, 0);
    public float jumpRopeLength = 1480f;
    public float runRopeLength = 1250f;
    public float maxAngle = 60f;
    public float swingSeconds = 2f;

    private float ropeLength;
    private float swingTime;

    public void StartSpikeBallSwing(bool jump) {
        ropeLength = jump ? jumpRopeLength : runRopeLength;
        swingTime = 0;
        Swing();
    }

    public void KillSpikeBall() {
        gameObject.SetActive(false);
    }

    void Update() {
        swingTime += Time.deltaTime;
        Swing();
    }

    /// <summary>
    /// Starts at one end of the arc and passes the lowest point every half swing.
    /// </summary>
    void Swing() {
        float angle = maxAngle * Mathf.Cos(swingTime / swingSeconds * 2 * Mathf.PI) * Mathf.Deg2Rad;
        transform.position = pivot + new Vector3(Mathf.Sin(angle), -Mathf.Cos(angle), 0) * ropeLength;
    }
}
