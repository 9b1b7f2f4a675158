using UnityEngine;

/// <summary>
/// The vector level's small meter: it shows meterValue, an arrow's length in unit vectors, on its
/// text every frame.
/// </summary>
public class SmallMeter : MonoBehaviour {

	public float meterValue;
	public TextMesh valueText;

	// Update is called once per frame
	void Update () {
		valueText.text = meterValue.ToString("0.0");
	}
}
