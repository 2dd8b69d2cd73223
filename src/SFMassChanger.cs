/*
 * When a collider with tag itemtag enters this trigger, sets the Rigidbody2D mass of every object
 * in items to mass.
 */
using UnityEngine;

public class SFMassChanger : MonoBehaviour {
    public string itemtag;
    public float mass;
    public GameObject[] items;
    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.tag.Equals(itemtag))
        {
            foreach(GameObject g in items)
                g.GetComponent<Rigidbody2D>().mass = this.mass;
        }
    }
}
