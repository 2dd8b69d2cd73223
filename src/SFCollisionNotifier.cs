/*
 * Forwards Unity's 2D collision-enter, stay and exit and trigger-enter messages to public
 * delegates, so other scripts can react to this object's contacts without their own collider
 * scripts.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFCollisionNotifier : MonoBehaviour
{
    public float AngleThreshold = 0.7f;
    public bool IsGrounded;
    /// <summary>
    /// Each handler is an ordinary delegate: assigning with = replaces earlier listeners, += adds
    /// another, and a null handler drops the event.
    /// </summary>
    public UnityAction<Collision2D> CollisionEnterHandler;
    public UnityAction<Collision2D> CollisionExitHandler;
    public UnityAction<Collision2D> CollisionStayHandler;
    public UnityAction<Collider2D> TriggerEnterHandler;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (CollisionEnterHandler != null)
        {
            CollisionEnterHandler(collision);
        }
    }

    public void OnCollisionExit2D(Collision2D collision)
    {
        if (CollisionExitHandler != null)
        {
            CollisionExitHandler(collision);
        }
    }

    public void OnCollisionStay2D(Collision2D collision)
    {
        if (CollisionStayHandler != null)
        {
            CollisionStayHandler(collision);
        }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (TriggerEnterHandler != null)
        {
            TriggerEnterHandler(collider);
        }
    }
}
