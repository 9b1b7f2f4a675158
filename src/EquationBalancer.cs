/*
 * Turns the magnitudes E, Q, Q2 and R into on-screen scales of their linked objects. Each setter
 * stores the absolute value and clamps it. It then maps the value linearly through ScaleClamp,
 * multiplies by that object's modifier, clamps to the text size range and writes localScale. Start
 * records the initial scales that Reset restores. With debug on, Update drives R from the mouse,
 * Q2 randomly and E from both, and the r key calls Reset.
 */
using UnityEngine;

public class EquationBalancer : MonoBehaviour {

	private float _e;

	public float E
	{
		get
		{
			return _e; 
		} 
		set
		{
			//Truncating crazy values, just want to show 0.04 (.04C), 100*.04 (4C), and 1000000 (1mC). 
			_e = value;
			// Example: E = 1 maps to 0.8 / 3.333 + 0.01 ≈ 0.25. eMod then scales it, and the clamp
			// allows up to twice the text maximum (6) before the final 0.3 factor.
			_e = Mathf.Clamp(Mathf.Abs(_e), 0.04f, 1000000f);
			_eSize = Mathf.Abs(ScaleClamp(_e, 0.2f, 0.3f, eScaleMax, eScaleMin));
			
			_eSize *= eMod;
			_eSize = Mathf.Clamp(_eSize, textSizeMinMax[0], textSizeMinMax[1] * 2f);

			eObject.transform.localScale = new Vector3(_eSize, _eSize, 1f) * 0.3f;
		}
	}

	private float _q;

	public float Q
	{
		get
		{
			return _q;
		}
		set
		{
			value = Mathf.Abs(value);
			_q = value;
			// With Q = 1 and qRange = 1 this gives 0.99 / 16.43 + 0.2 ≈ 0.26 before qMod.
			_qSize = ScaleClamp(_q, 0.01f, 2.5f, qScaleMax * qRange, qScaleMin);
			_qSize *= qMod;
			_qSize = Mathf.Clamp(_qSize, textSizeMinMax[0], textSizeMinMax[1]);
			qObject.transform.localScale = new Vector3(_qSize, _qSize, 1f);
		}
	}

	private float _q2;
	
	public float Q2
	{
		get
		{
			return _q2;
		}
		set
		{
			value = Mathf.Abs(value);
			_q2 = value;
			// Q2's object is optional; without it only the value is stored.
			if(q2Object != null)
			{
				_q2Size = ScaleClamp(_q2, 0.01f, 2.5f, qScaleMax * qRange, qScaleMin);
				_q2Size *= q2Mod;
				_q2Size = Mathf.Clamp(_q2Size, textSizeMinMax[0], textSizeMinMax[1]);
				
				q2Object.transform.localScale = new Vector3(_q2Size, _q2Size, 1f);
			}
		}
	}
	
	public float qRange = 1f;
	
	private float _r = 1f;
	
	public float R
	{
		get
		{
			return _r;
		}
		set
		{
			_r = value;
			_r = Mathf.Clamp(Mathf.Abs(_r), 0.00001f, 1000000f);
			// R is raised to the power 1.5 first. R = 1 maps to -1 / 33.3 + 0.1 ≈ 0.07, which the
			// later clamp lifts to 0.2 when rMod is 1.
			_rSize = ScaleClamp( Mathf.Pow(_r, 1.5f), 2, 3f, rScaleMax, rScaleMin);
			_rSize *= rMod;
			_rSize = Mathf.Clamp(_rSize, textSizeMinMax[0], textSizeMinMax[1]);
			rObject.transform.localScale = new Vector3(_rSize, _rSize, 1f);
		}
	}

	public GameObject eObject;
	public GameObject qObject;
	public GameObject rObject;
	public GameObject q2Object;
	
	public float eMod;
	public float qMod;
	public float q2Mod;
	public float rMod;
	
	public bool debug;
	
	private float rScaleMax = 100f;
	private float rScaleMin = 0.1f;
	private float eScaleMax = 100f;
	private float eScaleMin = 0.01f;
	private float qScaleMax = 20f;
	private float qScaleMin = 0.2f;
	
	private float[] textSizeMinMax = {0.2f, 3f};
	
	private float _eSize;
	private float _qSize;
	private float _q2Size;
	private float _rSize;
	
	private Vector3 rInit;
	private Vector3 qInit;
	private Vector3 eInit;

	// Use this for initialization
	void Start () {
		// These saved scales are what Reset puts back.
		rInit  = rObject.transform.localScale;
		eInit  = eObject.transform.localScale;
		qInit = qObject.transform.localScale;
	}

	// Update is called once per frame
	void Update () {
		if(debug)
		{
			testSet();

			if(Input.GetKey("r"))
			{
				Reset ();
			}
		}
	}

	void testClamp()
	{
	}

	void testSet()
	{
		R = Input.mousePosition.x/50;
		Q2 = Random.Range (0f,50f);

		float clampedR = Mathf.Clamp(Mathf.Abs(_r), 0.00001f, 1000000000f);
		// E = Q2 / R^1.5. Mouse x of 100 gives R = 2, so E ≈ Q2 / 2.83.
		E = _q2/ Mathf.Pow(clampedR, 1.5f);
				
	}

	float ScaleClamp(float value, float min, float max, float scaleMax, float scaleMin)
	{
		// This maps value linearly: at value equal to min the result is scaleMin. The slope is 3
		// divided by the product of the input span and the output span.
		return (value - min) / ((max - min) * (scaleMax - scaleMin) / 3f) + scaleMin;
	}

	void Reset()
	{
		float input = 1f;
		Q2 = input;
		R = input;
		Q = input;
		E = input;
		// The setters above have already written scales; these lines replace them with the values
		// saved in Start, so Start must have run first.
		rObject.transform.localScale = rInit;
		eObject.transform.localScale = eInit;
		qObject.transform.localScale = qInit;
		
		if(q2Object != null)
		{
			q2Object.transform.localScale = new Vector3(1f,1f,1f);
		}
		
		
	}
}
