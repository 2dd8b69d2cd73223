/*
 * Logs the physics time of each click, meant for a UI Button's event.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFButtontest : MonoBehaviour
{
    public Button button;

    public void Clicked()
    {
        print("button pressed at: " + Time.fixedTime);
    }
}
