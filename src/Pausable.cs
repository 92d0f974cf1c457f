/*
 * Freezes the objects tagged tagName, and their children, while pausing is true: their moving
 * rigidbodies become kinematic with their velocities saved, and their enabled scripts are
 * disabled. Update compares the wanted tag (tagName while pausing, else null) with the one last
 * applied, and acts only when they differ. It always resumes first, so changing tagName mid-pause
 * moves the pause to the new group. Resume reads the arrays Pause filled, with pausedVelocities
 * kept in step with pausedRigidbodies.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// While pausing, stops the rigidbodies and scripts of the objects tagged tagName, and gives them
/// back their motion when pausing ends. With no tagName only the flag is set.
/// </summary>
public class Pausable : MonoBehaviour {
    public bool pausing;
    public string tagName;

    private string pausedTagName;
    private Rigidbody[] pausedRigidbodies = new Rigidbody[0];
    private RigidbodyVelocity[] pausedVelocities = new RigidbodyVelocity[0];
    private MonoBehaviour[] pausedBehaviours = new MonoBehaviour[0];

    void Update () {
        string pauseTagName = pausing ? tagName : null;
        if (pauseTagName == pausedTagName) {
            return;
        }
        Resume();
        pausedTagName = pauseTagName;
        if (!string.IsNullOrEmpty(pauseTagName)) {
            Pause(pauseTagName);
        }
    }

    void Pause (string pauseTagName) {
        GameObject[] objs = GameObject.FindGameObjectsWithTag(pauseTagName);
        // Bodies that are already kinematic are left out, so Resume does not make them dynamic.
        pausedRigidbodies = objs.SelectMany(obj => obj.GetComponentsInChildren<Rigidbody>()).Where(rb => !rb.isKinematic).ToArray();
        pausedVelocities = pausedRigidbodies.Select(rb => new RigidbodyVelocity(rb)).ToArray();
        foreach (Rigidbody rb in pausedRigidbodies) {
            rb.isKinematic = true;
        }
        // Scripts that are already disabled are left out, so Resume does not enable them. This
        // component keeps running so it can see pausing end.
        pausedBehaviours = objs.SelectMany(obj => obj.GetComponentsInChildren<MonoBehaviour>()).Where(mb => mb.enabled && mb != this).ToArray();
        foreach (MonoBehaviour mb in pausedBehaviours) {
            mb.enabled = false;
        }
    }

    void Resume () {
        for (int i = 0; i < pausedRigidbodies.Length; i++) {
            if (pausedRigidbodies[i] != null) {
                pausedRigidbodies[i].isKinematic = false;
                pausedRigidbodies[i].velocity = pausedVelocities[i].velocity;
                pausedRigidbodies[i].angularVelocity = pausedVelocities[i].angularVeloccity;
            }
        }
        foreach (MonoBehaviour mb in pausedBehaviours.Where(mb => mb != null)) {
            mb.enabled = true;
        }
        pausedRigidbodies = new Rigidbody[0];
        pausedBehaviours = new MonoBehaviour[0];
    }
}
