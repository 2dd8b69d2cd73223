using UnityEngine;

public class SFModeSelector : MonoBehaviour {
	public bool SpawnInNormalNode = true;
	public bool SpawnInHardMode = true;
    public bool SpawnInTimeTrial = true;
	
	/// <summary>
	/// Normal, Survival and TimeTrial each have their own flag; other modes never destroy the
	/// object.
	/// </summary>
	void Start ()
	{
		// Destroy all gameobjects with this component that should not be spawned in this mode
		if(!SpawnInNormalNode && SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal ||
		   !SpawnInHardMode && SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival ||
           !SpawnInTimeTrial && SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
			Destroy(gameObject);
	}
}
