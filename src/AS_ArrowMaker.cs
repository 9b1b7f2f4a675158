/*
 * Lets the user drag out 3D arrows with the mouse. A press spawns the 3dArrow resource under
 * tempContainer, holding the button stretches and aims it at the cursor, and release logs its tail
 * and head positions. After release, a copy with transMat can be parented to the group given
 * through SaveCopy. Drawing resumes only while fewer than numberOfArrows arrows have been
 * finished. The assessment levels call Draw, Stop and Reset to switch modes between questions.
 */
using UnityEngine;

public class AS_ArrowMaker : MonoBehaviour {
	public enum ArrowMode {trace, draw, stop};
	public ArrowMode arrowMode = ArrowMode.draw;

	public AM_ArrowMakerLevel level;
	public Transform tempContainer;

	/// <summary>
	/// True from the frame an arrow is spawned until the mouse is released; it separates the first
	/// press frame from later drag frames.
	/// </summary>
	bool drawingArrow = false;

	public Material arrowMat;
	public Material transMat;

	public bool setMaterial = false;
	public bool clickable = false;

	/// <summary>
	/// Compared against arrowCounter after each release: with 1, the mode stays stop after the
	/// first finished arrow.
	/// </summary>
	public float numberOfArrows = 1;
	int arrowCounter = 0;
	
	/// <summary>
	/// Set by SaveCopy and cleared after every release, so at most the next finished arrow is
	/// copied into the group.
	/// </summary>
	private GameObject arrowCopyParent = null;
	public Camera arrowCamera;
	public AM_ArrowParameters arrowParam;
	private GameObject newArrow;
	private GameObject arrowCopy;
	
	void Start () {
		if (arrowCamera == null) {
			arrowCamera = Camera.main;
		}
	}
	
	void Update () {

		if (arrowMode == ArrowMode.draw || arrowMode == ArrowMode.trace) {
			if (Input.GetMouseButton(0) && clickable) {
				if (!drawingArrow) {
					// A depth of 9 makes ScreenToWorldPoint place the tail nine units in front of
					// the camera, on the same plane the drag samples use.
					Vector3 pos = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 9);
					newArrow = (GameObject)Instantiate(Resources.Load("3dArrow"), arrowCamera.ScreenToWorldPoint(pos), Quaternion.identity);
					newArrow.name = "Arrow";
					arrowParam = newArrow.GetComponent<AM_ArrowParameters>();
					arrowParam.SetMaterial(arrowMat);
					newArrow.transform.parent = tempContainer;
					newArrow.transform.localScale *= 0.1f;
					drawingArrow = true;
				}
				else if (drawingArrow) {
					print ("running");
					Vector3 pos = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 9);
					float distance = Vector3.Distance (arrowCamera.ScreenToWorldPoint (pos), newArrow.transform.position);
					// The drag length is multiplied by 10 to offset the tenfold shrink applied at
					// spawn. For example, a 2-unit drag gives a body Y scale of 20.
					arrowParam.Stretch (distance*10);
					arrowParam.LookAt (arrowCamera.ScreenToWorldPoint (pos));
				}
			}

			if (Input.GetMouseButtonUp(0) && drawingArrow) {
				arrowCounter ++;
				drawingArrow = false;
				// Mode drops to stop here and returns to draw below only if more arrows are still
				// allowed.
				arrowMode = ArrowMode.stop;

				//EXAMINE - Log arrow information
				float px = arrowParam.gameObject.transform.position.x;
				float py = arrowParam.gameObject.transform.position.y;
				float pz = arrowParam.gameObject.transform.position.z;
				
				float hx = arrowParam.head.gameObject.transform.position.x;
				float hy = arrowParam.head.gameObject.transform.position.y;
				float hz = arrowParam.head.gameObject.transform.position.z;
				//EXAMINE
				if (WELVEVELData.instance != null) {
					WELVEVELData.instance.Log(Game.instance.userID, "AS_CreateArrow", px+"~"+py+"~"+pz+"~"+hx+"~"+hy+"~"+hz);
				}
				
				
				if (arrowCopyParent != null) {
						//Instantiate a copy of the final arrow
						arrowCopy = (GameObject)Instantiate(arrowParam.gameObject,
							arrowParam.transform.position, arrowParam.transform.localRotation); //Apply to target vector group
	
						arrowCopy.transform.localScale = arrowParam.transform.localScale;
						arrowCopy.GetComponent<AM_ArrowParameters>().SetMaterial(transMat);
						arrowCopy.transform.parent = arrowCopyParent.transform;
					}
				if (arrowCounter < numberOfArrows) {arrowMode = ArrowMode.draw;}
				arrowCopyParent = null;	
			}
		}
	}
	
	public void SaveCopy(GameObject parent) {
		arrowCopyParent = parent;
	}
	
	public void Draw(int numArrows) {
		numberOfArrows = numArrows;
		arrowMode = ArrowMode.draw;
	}
	
	public void Trace(GameObject traceableArrow) {
		arrowMode = ArrowMode.trace;
	}
	
	public void Stop()  {
		arrowMode = ArrowMode.stop;
		drawingArrow = false;
	}
	
	/// <summary>
	/// Destroys every drawn arrow in the container, forgets the copy group and restarts the count.
	/// </summary>
	public void Reset()  {
		arrowCounter = 0;
		arrowCopyParent = null;
		// Destroy takes effect at the end of the frame, so destroying children while iterating the
		// container does not disturb the loop.
		foreach(Transform child in tempContainer.transform) {
			Destroy(child.gameObject);
		}
	}
}
