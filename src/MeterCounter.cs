/*
 * Writes the sign and padded digits of a goal value into a sign mesh and a row of digit meshes.
 */
using UnityEngine;

public class MeterCounter : MonoBehaviour {

    public TextMesh[] goalText;
    public TextMesh goalChargeSign;

    public void UpdateMeter(float num)
    {
        if(goalText != null)
        {
            if (num > 0)
                goalChargeSign.text = "+";
            else if (num < 0)
                goalChargeSign.text = "-";
            else
                goalChargeSign.text = string.Empty;

            // Every character but the last is written, so 5.25 formats as 05.250 and fills five
            // meshes with 0, 5, ., 2, 5.
            string digits = string.Format("{0:00.000}", Mathf.Abs(num));
            for (int i = 0; i < digits.Length - 1; i++)
            {
                goalText[i].text = string.Empty + digits[i];
            }
        }
    }
}
