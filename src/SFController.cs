/*
 * Describes one controller by name, type and connection flag, with a dictionary from game action
 * to mapping. ExecuteAction looks the action up with TryGetValue, so a missing key leaves the
 * mapping null. In that case it logs the action and returns 0.0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFController
{
    public string Name;
    public SFControllerType ControllerType;
    public bool Connected;
    public Dictionary<SFControlGameAction, SFControlMapping> Mappings;

    public SFController()
    {
        
    }

    public bool UpdateMapping(SFControlGameAction action, KeyCode keyCode, string keyCodeAxis, bool isAxis)
    {
        SFControlMapping mapping = Mappings[action];

        return true;
    }

    public float ExecuteAction(SFControlGameAction action)
    {
        SFControlMapping mapping = null;
        Mappings.TryGetValue(action, out mapping);

        if (mapping == null)
        {
            SFDebug.Log("THERE IS NO MAPPING FOR ACTION : " + action);
            return 0.0f;
        }

        return 0.0f;
    }
}
