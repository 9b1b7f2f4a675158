using UnityEngine;

/// <summary>
/// Draws forceVector as an arrow whose length, transparency or both follow its magnitude, per
/// magnitudeStyle.
/// </summary>
public class VectorArrow : MonoBehaviour {

    public MagnitudeStyle magnitudeStyle = MagnitudeStyle.Alpha;
    public Vector3 forceVector;
    public float minL = 0.1f;
    public float maxL = 5.0f;

    public float arrowWidth = 0.3f;
    public float headWidth = 0.3f;

    public GameObject arrowheadPrefab;
    public GameObject arrowSpherePrefab;

    Texture2D[] arrowParts;	
    GameObject arrowhead;
    GameObject arrowSphere;

	public void UpdateVisuals () {
			// Length styles scale the arrow along Y by the vector's magnitude
			if(magnitudeStyle == MagnitudeStyle.AlphaLength || magnitudeStyle == MagnitudeStyle.Length || magnitudeStyle == MagnitudeStyle.AlphaLengthSpeed){
	            // Magnitude is capped at 10 and mapped onto 0 to maxL, e.g. 4 with maxL 5 gives
	            // length 2.
	            float len = Mathf.Min(forceVector.magnitude, 10f);
	            len = len * maxL / 10.0f;

	            transform.localScale = new Vector3(arrowWidth, len, arrowWidth);

	            // The head is a child of the scaled shaft, so its Y scale is divided by len to
	            // keep its drawn height steady; a zero vector (zero len) keeps the undivided scale.
	            arrowhead.transform.localScale = new Vector3(headWidth, (len > 0 ? 1 / len : 1) * 0.5f * headWidth, headWidth);

	            arrowSphere.transform.localScale = 0.2f * arrowhead.transform.localScale;
			}
			
            transform.LookAt(transform.position + forceVector);
			// LookAt points arrow Z in direction of 'vector'; rotate so Y points that way
			transform.Rotate(0f, 90f, 90f);

			// Alpha styles set transparency from the vector's magnitude
			if(magnitudeStyle == MagnitudeStyle.AlphaLength || magnitudeStyle == MagnitudeStyle.Alpha || magnitudeStyle == MagnitudeStyle.AlphaLengthSpeed){
	            // Magnitude is used directly as alpha, so values of 1 or more show fully opaque.
	            float alpha = forceVector.magnitude;
	            Debug.Log("alpha: " + alpha);
	            GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, alpha);
	            arrowhead.GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, alpha);
			}
	}

    void Start()
    {
        // The head starts one unit above the base, matching the shaft's local Y axis before
        // scaling.
        arrowhead = Instantiate(arrowheadPrefab, transform.position + Vector3.up, Quaternion.identity) as GameObject;
        arrowhead.transform.parent = transform;

        arrowSphere = Instantiate(arrowSpherePrefab, transform.position, Quaternion.identity) as GameObject;
        arrowSphere.transform.parent = transform;

        // Arrows start hidden until Enable(true) is called.
        Enable(false);
    }

    public void Enable(bool activeMode)
    {
        arrowhead.GetComponent<Renderer>().enabled = activeMode;
        GetComponent<Renderer>().enabled = activeMode;
        arrowSphere.GetComponent<Renderer>().enabled = activeMode;
    }

	void Update () {
	}
}
