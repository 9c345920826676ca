using UnityEngine;

/// <summary>
/// The runner's head rides on the body until a hit knocks it off, then falls; on a final death it
/// notices the grass it lands on.
/// </summary>
public class HeadScript : MonoBehaviour {

    private Rigidbody2D body;
    private float gravityScale;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private bool onBody = true;
    private bool headTrigger;

    void Awake() {
        body = GetComponent<Rigidbody2D>();
        gravityScale = body.gravityScale;
        body.gravityScale = 0;
        startPosition = transform.localPosition;
        startRotation = transform.rotation;
    }

    void Update() {
        // The knock that SpikeMovementScript gives the head is what takes it off the body.
        if (onBody && body.velocity != Vector2.zero) {
            onBody = false;
            body.gravityScale = gravityScale;
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if (headTrigger && !onBody && coll.gameObject.tag == "Grass") {
            headTrigger = false;
            body.velocity = Vector2.zero;
            body.gravityScale = 0;
            transform.parent.GetComponent<SpikeMovementScript>().EnableHeadExplode(true);
        }
    }

    public void EnableHeadTrigger() {
        headTrigger = true;
    }

    /// <summary>
    /// Sets the explosion trigger, then ends the run.
    /// </summary>
    public void ExplodeHead(int trigger) {
        GetComponent<Animator>().SetTrigger(trigger);
        Invoke("EndRun", 0.5f);
    }

    void EndRun() {
        transform.parent.GetComponent<SpikeMovementScript>().GameOver();
    }

    /// <summary>
    /// Puts the head back on the body and resumes the run.
    /// </summary>
    public void ReturnToSender() {
        headTrigger = false;
        onBody = true;
        body.velocity = Vector2.zero;
        body.gravityScale = 0;
        transform.localPosition = startPosition;
        transform.rotation = startRotation;
        transform.parent.GetComponent<SpikeMovementScript>().Revive();
    }
}
