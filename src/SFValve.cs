/*
 * Turns the listed particle emitters and objects on while the valve's z rotation is at least one
 * degree from zero, and off otherwise, acting only when that state changes.
 */
using UnityEngine;

public class SFValve : MonoBehaviour {
	
	public GameObject[] GameObjects;
	public ParticleSystem[] ParticleSystems;
	private bool _rotated = false;

	// Use this for initialization
	void Start () {
		foreach(var sys in ParticleSystems)
		{
			sys.enableEmission = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		float rot = this.transform.rotation.eulerAngles.z;
		// eulerAngles.z lies in 0 to 360, so 0.5 or 359.5 counts as closed and 90 as open.
		bool r = (rot>=1.0f && rot<=359.0f);

		if (r != _rotated)
		{
			_rotated = r;

			foreach(var sys in ParticleSystems)
			{
				sys.enableEmission = _rotated;
			}

			foreach(var go in GameObjects)
			{
				go.SetActive(_rotated);
			}
		}
	}
}
