/*
 * Inspector references for one ability's upgrade panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SFAbilityInfoGui : MonoBehaviour
{
	public SFAbilityTypes Type;
	public Color UpgradeColor;
	public Text UpgradeDescriptionText;
	public Text LevelText;
	public SFTheButton UpgradeButton;
}
