/*
 * Holds a UI object, a progress bar and a message callback, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFApplicationUpdater : MonoBehaviour 
{
	public GameObject Ui;
	private SFProgressBar _progressBar;
	public UnityEngine.Events.UnityAction<string, UnityEngine.Events.UnityAction<bool>> ShowMessageAction; 
}
