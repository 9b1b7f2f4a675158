/*
 * Records freehand mouse strokes as world-space lines. Each press creates a child object with its
 * own LineRenderer, and each drag step beyond threshold appends a point, drops a small sphere
 * marker and extends the renderer by one vertex. Drawing runs only while Draw has enabled it and
 * the manager has set clickable. A coloured dot follows the pointer during a stroke, strokes and
 * points are logged through WELVEVELData, and objects tagged line are what Reset destroys.
 */
using UnityEngine;
using System.Collections.Generic;
 
[RequireComponent(typeof(LineRenderer))]
public class LineDraw : MonoBehaviour {
	LineRenderer lineRenderer;
	public GameObject line;

	public Material lineMat;
    public float startWidth = 1;
    public float endWidth = 1;
    public float threshold = 0.001f;
	/// <summary>
	/// Starts far from any real point so the first drag sample always passes the threshold test.
	/// </summary>
	private Vector3 lastPos = Vector3.one * float.MaxValue;
	
	private List<Vector3> linePoints = new List<Vector3>();
	private List<GameObject> lines = new List<GameObject>();
	public GameObject spherePrefab;
	public bool showSpheres = false;
	public Camera thisCamera;
	/// <summary>
	/// Index of the next vertex UpdateLine writes; reset to 0 for each new stroke.
	/// </summary>
	int lineCount = 0;
	bool drawEnabled = false;
	public bool clickable = false;
	private int totalPoints = 0;
	
	public int mouseDotColor = 0;
	public GameObject mouseDot;
	
	void Awake()  {
		lineRenderer = line.GetComponent<LineRenderer>();
	}
	void Update()  {
		if (drawEnabled && clickable) {
			DrawLine();
		}
	}
	
    public void Draw()  {
		drawEnabled = true;
	}
	public void StopDrawing() {
		drawEnabled = false;
	}

	void DrawLine()  {
		if (Input.GetMouseButtonDown(0)) {
			// Each stroke gets its own object, tagged line so Reset can find it.
			line = new GameObject();

			line.transform.parent = transform;
			line.AddComponent<LineRenderer>();
			lines.Add(line);
			line.tag = "line";
			lineRenderer = line.GetComponent<LineRenderer>();
			line.GetComponent<Renderer>().material = lineMat;
			lineCount = 0;
			linePoints = new List<Vector3>();
			
			//creates a dot for the "mouse"
			Vector3 pos = Input.mousePosition + (new Vector3 (0, 0, 10));
			Vector3 worldPos = thisCamera.ScreenToWorldPoint (pos);
				// Any dot left from an earlier stroke is removed before a new one is made.
				Destroy (mouseDot);
				mouseDot = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				mouseDot.transform.position = worldPos;
				mouseDot.transform.localScale *=0.7f;
				
				if (mouseDotColor > 0) {
					mouseDot.GetComponent<Renderer>().material.color = Color.red;
				}
				else {
					mouseDot.GetComponent<Renderer>().material.color = Color.blue;
				}
			//EXAMINE
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "AS_LineStart", string.Empty);
			}
		}

		if (Input.GetMouseButton(0)) {
			MouseDragged();
		}
		
		//End line draw
		if (Input.GetMouseButtonUp(0)) {
			Destroy (mouseDot);
			
			//EXAMINE
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "AS_LineEnd", string.Empty);
			}
		}
		// F clears and B toggles markers only while drawing is enabled and clickable, since this
		// runs from Update's guarded call.
		if (Input.GetKeyDown("f")) {
			Reset();
		}
		if (Input.GetKeyDown("b")) {
			ShowDots(!showSpheres);
		}
	}
	
	//deletes all lines and spheres on line
	public void Reset()  {
		Destroy (mouseDot);
		GameObject[] lines = GameObject.FindGameObjectsWithTag("line");
		foreach (GameObject line in lines) {
			Destroy (line);
		}
	}
	
	//Show/Remove the spheres on the lines
	public void ShowDots(bool onOff)  {
		showSpheres = onOff;
		// Toggles the spheres only; the line objects are the children with a LineRenderer.
		foreach (Transform child in transform)  {
			if (child.GetComponent<LineRenderer>() == null) child.gameObject.SetActive(showSpheres);
		}

	}
	//draws the line
    private void MouseDragged() {
		// A clear (F) while the button is held destroyed the line; the drag waits for a new press.
		if (lineRenderer == null) return;

		//little trick to move the mouse dot behind the pointer and also draw it at a certain depth
		Vector3 pos = Input.mousePosition + (new Vector3 (0, 0, 10));
		// z is forced to 10 so every sample lies on the plane ten units from the camera, where the
		// dot was created.
		pos.z = 10f;
		Vector3 worldPos = thisCamera.ScreenToWorldPoint(pos);
		float distance = Vector3.Distance(lastPos, worldPos);
		// Samples within threshold of the last accepted point are dropped, so holding still adds
		// no points.
		if (distance <= threshold) {
			return;
		}

		//move mouseDot
		if (mouseDot != null) {
			mouseDot.transform.position = worldPos;
		}
		
		lastPos = worldPos;
		
		if (linePoints == null) {
			linePoints = new List<Vector3>();
		}
		linePoints.Add(worldPos);
		
		//EXAMINE
		float px = worldPos.x;
		float py = worldPos.y;
		float pz = worldPos.z;
		if (WELVEVELData.instance != null) {
			WELVEVELData.instance.Log(Game.instance.userID, "AS_LineDraw", px+"~"+py+"~"+pz);
		}
		
		
		// Markers are tagged line and parented here, so Reset destroys them and ShowDots finds
		// them as children without a LineRenderer.
		GameObject sphere = (GameObject)Instantiate(spherePrefab, worldPos, Quaternion.identity);
		sphere.tag = "line";
		
	sphere.transform.parent = transform;
		sphere.transform.localScale *=0.15f;
		sphere.SetActive(showSpheres);
		sphere.GetComponent<Renderer>().material.color = Color.white;
		totalPoints ++;
		UpdateLine();
	}
	
	public Vector3 GetPoint(int pointNum) {
		if (linePoints.Count > 1) {
			// Counts back from the newest point: 1 gives the last point and 2 the one before it.
			// With fewer than two points the origin is returned.
			return linePoints[linePoints.Count-pointNum];
		}
		else {
			return Vector3.zero;
		}
	}
	
	//renders the line
	void UpdateLine() {
		// lineCount trails the point count by one before each call, so each call writes the point
		// just added. For example, after the third point, vertex 2 is set.
		lineRenderer.SetWidth(startWidth, endWidth);
        lineRenderer.SetVertexCount(linePoints.Count);
        lineRenderer.SetPosition(lineCount, linePoints[lineCount]);
        lineCount ++;
	}
}
