/*
 * Each frame sets this object's z rotation to Multiplier times the source's z, keeping x and y.
 */
using UnityEngine;

public class SFInheritRotation : MonoBehaviour
{
	public Transform SourceTransform;
	public float Multiplier = -1.0f;

	void Start()
	{
	
	}

	void Update()
	{
		Vector3 rotation = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(rotation.x, rotation.y, Multiplier * SourceTransform.rotation.eulerAngles.z);
	}
}
