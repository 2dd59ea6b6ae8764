/*
 * Passes each 2D trigger-stay contact on to the assigned MachineMoving.
 */
using UnityEngine;

public class CollisionTracker : MonoBehaviour
{

    public MachineMoving MachineMoving;

    void OnTriggerStay2D(Collider2D collision) {
        this.MachineMoving.TriggerStay(collision);
    }

}
