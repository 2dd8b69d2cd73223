using UnityEngine;

public class SFFinalBossShockwave : MonoBehaviour {

	private bool destroyed = false;
	public ParticleSystem parts;
	
	// Update is called once per frame
	void Update()
	{
		// Past 18 units from the origin the wave stops emitting and is removed half a second later
		// so its particles can fade.
		if(Mathf.Abs(transform.position.x) > 18f)
		{
			// destroy
			if(!destroyed)
			{
				Destroy(gameObject, 0.5f);
				parts.enableEmission = false;
				destroyed = true;
			}
		}

	}
}
