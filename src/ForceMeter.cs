/*
 * Drives a dial needle, a sign mesh and a row of digit meshes from meterValue each time
 * UpdateMeter is called. It plays limit particles while the value sits at or past either end of
 * the range. Show and Hide switch every renderer under the object and record the state that
 * isVisible reads back.
 */
using UnityEngine;

public class ForceMeter : MonoBehaviour {

    public Transform needle;
    public TextMesh[] numbers;
    public TextMesh numberSign;
    public ParticleSystem limitParticles;

    public float minRotation = -90;
    public float maxRotation = 90;

    public float meterValue;
    public float meterMin;
    public float meterMax;

    private bool _isVisible;
    /// <summary>
    /// Setting the property calls Show or Hide, which set the backing field themselves.
    /// </summary>
    public bool isVisible
    {
        set
        {
            if (value == true)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        get { return _isVisible; }
    }

    // Use this for initialization
    void Start () {
        
    }

    void Update()
    {
        if(!Game.instance.isPaused)
        {

        }
    }

    public void Hide()
    {
        Renderer[] rendererList = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rendererList)
        {
            r.enabled = false;
        }
        _isVisible = false;
    }

    public void Show()
    {
        Renderer[] rendererList = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rendererList)
        {
            r.enabled = true;
        }
        _isVisible = true;
    }

    /* Linearly map the needle-point to the meter-value range */
    public void UpdateMeter()
    {
        // Both end vectors keep the needle's current X and Y angles and differ only in Z. The
        // negation below applies to all three components.
        Vector3 r_min = new Vector3(needle.eulerAngles.x, needle.eulerAngles.y, minRotation);
        Vector3 r_max = new Vector3(needle.eulerAngles.x, needle.eulerAngles.y, maxRotation);

        // Clamp the needle
        if (meterValue <= meterMin)
        {
            needle.eulerAngles = -1 * r_min;
            // Past the limit by more than 20 units, the needle jitters by a whole-degree offset
            // from -5 to 4, since the integer Random.Range excludes its upper bound.
            if (meterValue < meterMin - 20)
            {
                needle.eulerAngles += new Vector3(0, 0, UnityEngine.Random.Range(-5, 5));
            }

            // Shake
            if (!limitParticles.isPlaying)
            {
                limitParticles.Play();
            }
        }
        else if (meterValue >= meterMax)
        {
            needle.eulerAngles = -1 * r_max;
            if (meterValue > meterMax + 20)
            {
                needle.eulerAngles += new Vector3(0, 0, UnityEngine.Random.Range(-5, 5));
            }

            // Shake
            if (!limitParticles.isPlaying)
            {
                limitParticles.Play();
            }
        }
        // Normal behavior
        else
        {
            // InverseLerp gives the fraction of the range covered: with min 0, max 10 and value 5
            // it is 0.5. With the default -90 and 90 the Z angle is then 0, and values near the
            // minimum give Z near 90 after negation.
            float vx = Mathf.InverseLerp(meterMin, meterMax, meterValue);
            needle.eulerAngles = -1 * Vector3.Lerp(r_min, r_max, vx);
            limitParticles.Clear();
            limitParticles.Stop();
        }

        // Update the numbers to reflect the updated value
        if (meterValue > 0)
            numberSign.text = "+";
        if (meterValue < 0)
            numberSign.text = "-";
        if (meterValue == 0)
        {
            numberSign.text = string.Empty;
        }

        // Large values show two digits, a point, one digit, then a red E and an exponent. For
        // 1234.5 that reads 1 2 . 3 E 2.
        if (Mathf.Abs(meterValue) > 99.998)
        {
            // Only the first three characters of the padded value are shown, so the mantissa is
            // truncated rather than rounded.
            string digits = string.Format("{0:00.000}", Mathf.Abs(meterValue));
            numbers[0].text = string.Empty + digits[0];
            numbers[1].text = string.Empty + digits[1];
            numbers[2].text = ".";
            numbers[3].text = string.Empty + digits[2];
            // This exponent styling (smaller E, red colour) is undone by the other branch, which
            // restores yellow and size 60.
            numbers[4].fontSize = 40;
            numbers[4].text = "E";
            numbers[4].GetComponent<Renderer>().material.color = Color.red;
            numbers[5].GetComponent<Renderer>().material.color = Color.red;
            float meterCmp = Mathf.Abs(meterValue);
            // The value is rounded down to hundreds and its digit count minus two is used, since
            // two digits stand before the point: 1200 has four digits, giving 2.
            string exponent = string.Empty + (meterCmp - (meterCmp % 100));
            numbers[5].text = string.Empty + (exponent.Length - 2);
        }
        else
        {
            // The optional fourth decimal keeps up to four places, so 3.14159 becomes 03.1416.
            // Each mesh i takes character i of that string, and any mesh past the string's end
            // gets a 0.
            string digits = string.Format("{0:00.000#}", Mathf.Abs(meterValue));
            numbers[4].GetComponent<Renderer>().material.color = Color.yellow;
            numbers[5].GetComponent<Renderer>().material.color = Color.yellow;
            numbers[4].fontSize = 60;
            for (int i = 0; i < numbers.Length; i++)
            {
                if (digits.Length > i)
                {
                    numbers[i].text = string.Empty + digits[i];
                }
                else
                {
                    numbers[i].text = "0";
                }
            }
        }
    }
}
