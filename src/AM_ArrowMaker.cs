/*
 * Lets the mouse user draw one arrow at a time. A click turns drawing on, which spawns an arrow at
 * the cursor. Each later frame stretches and aims that arrow at the cursor, updates the level's
 * meter and logs the cursor position. A second click ends the arrow and switches to stop mode.
 * Draw, Trace and Stop set the mode from outside, and Update does nothing in stop mode.
 */
using UnityEngine;

public class AM_ArrowMaker : MonoBehaviour {
	public AM_ArrowMakerLevel level;
	public bool drawToggle;
	public float delayBetweenToggles = .5f;
	/// <summary>
	/// Earliest time another click may flip drawToggle.
	/// </summary>
	private float nextClickTime;
	private bool drawingArrow;
	private float lastLocationSave;
	private GameObject newArrow;
	public AM_ArrowParameters arrowParam;
	public ArrowMode arrowMode = ArrowMode.draw;
	public float meterDist = 25f;
	public enum ArrowMode {trace, draw, stop};

	// Use this for initialization
	void Start () {
		lastLocationSave = Time.time;
		nextClickTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if (arrowMode == ArrowMode.draw || arrowMode == ArrowMode.trace) {
			// With the default delay of 0.5, a click within half a second of the last toggle is
			// ignored.
			if (WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click && Time.time > nextClickTime) {
				drawToggle = !drawToggle;
				nextClickTime = Time.time + delayBetweenToggles;
				Debug.Log ("TOGGLED DRAW MODE");
			}
			if (drawToggle) {
				if (!drawingArrow) {
					//Instantiate the arrow and get the starting point of the new arrow from the mouse's location
            		if (WELVEVELData.instance != null)
						WELVEVELData.instance.Log(Game.instance.userID, "AM_VectorStart", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());

					// The arrow's tail is fixed at the cursor's world point when drawing starts.
					newArrow = (GameObject)Instantiate (Resources.Load ("3dArrow"), Camera.main.ScreenToWorldPoint (WELVEVELInput.instance.users [WELVEVELInput.instance.mouseUser].position), Quaternion.identity);
					newArrow.name = "Arrow";
					arrowParam = newArrow.GetComponent<AM_ArrowParameters> ();
					newArrow.transform.parent = Game.instance.objectsToBeDeleted;
					drawingArrow = true;
					if (level.meter != null)
						level.meter.meterValue = 0;
				} else if (drawingArrow) {
					//Periodically log while drawing the arrow.
					if (Time.time - lastLocationSave > Game.instance.options.delayTimes.timeBetweenLogPulses) {
                		if (WELVEVELData.instance != null)
							WELVEVELData.instance.Log(Game.instance.userID, "AM_CursorLocation", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
						lastLocationSave = Time.time;
					}
					//Stretch and point the arrow to show length
					float arrowLength = Vector3.Distance(Camera.main.ScreenToWorldPoint(WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].position), newArrow.transform.position);
					// The length is floored at 0.1, so the arrow never shrinks to nothing.
					arrowParam.Stretch(Mathf.Max(arrowLength,.1f));
					Vector3 mousePos = Camera.main.ScreenToWorldPoint(WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].position);
					Vector3 meterPos = level.meter != null ? level.meter.transform.position : Vector3.zero;
					Vector3 arrowPos = newArrow.transform.position;
					// When the cursor sits on the tail there is no direction to aim at, so the old
					// facing is kept.
					if (arrowLength > .01f) {
						arrowParam.LookAt(mousePos);
					}
					if (level.meter != null) {
						// Shows length in one-unit vectors: a length of 3 with a unit length of
						// 1.5 reads 2.
						level.meter.meterValue = arrowLength / level.HowLongIsAOneUnitVector;
						
						// The meter eases toward the opposite side of the tail from the cursor; at
						// equal heights it stays put.
						if (mousePos.y > arrowPos.y) {
							level.meter.transform.position = Vector3.Lerp(meterPos, new Vector3(meterPos.x, arrowPos.y-meterDist, arrowPos.z+10), Time.deltaTime * 5f);
						} else if (mousePos.y < arrowPos.y) {
							level.meter.transform.position = Vector3.Lerp(meterPos, new Vector3(meterPos.x, arrowPos.y+meterDist, arrowPos.z+10), Time.deltaTime * 5f);
						}
					}
				}
				
			} else if (drawingArrow) {
				drawingArrow = false;
				// Stop mode freezes the finished arrow until Draw or Trace is called again.
				arrowMode = ArrowMode.stop;
			}
		}
	}
	
    public void Draw() {
        Draw(false);
    }
    public void Draw(bool startArrowImmediately) {
        arrowMode = ArrowMode.draw;
        // Passing true starts an arrow on the next frame without a click, and the delay keeps that
        // same click from toggling it off.
        drawToggle = startArrowImmediately;
        nextClickTime = Time.time + delayBetweenToggles;
    }
    public void Trace(GameObject traceableArrow) {
        // Update handles trace mode exactly like draw mode.
        arrowMode = ArrowMode.trace;
    }
    public void Stop() {
        arrowMode = ArrowMode.stop;
        drawingArrow = false;
    }
}
