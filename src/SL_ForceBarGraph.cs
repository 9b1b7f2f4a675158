using UnityEngine;

/// <summary>
/// The cloud's charge bar: the bar's height follows the value, full at maxValue.
/// </summary>
public class SL_ForceBarGraph : MonoBehaviour {

	public Transform bar;
	public float maxValue = 15; // the cloud's charge cap
	public float fullHeight = 1; // the bar's y scale at maxValue

	public void SetGraph (float value) {
		bar.localScale = new Vector3(bar.localScale.x, fullHeight * Mathf.Clamp01(value / maxValue), bar.localScale.z);
	}
}
