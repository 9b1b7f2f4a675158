/*
 * Lets the player pick up an ion with one click and drop it with the next, moving it through a
 * CharacterController toward the pointer. StartDrag runs moveToMouse, StopDrag ends it, and the
 * drop's screen height decides whether the particle rejoins the board as active or returns to its
 * start as inactive. Update sends any ion that leaves the screen back to its start through
 * returnToStart.
 */
using UnityEngine;
using System.Collections;

public class FH_DragIon : MonoBehaviour {

    public Vector3 offset;
    public float gameZ;
    public bool isDrag;
    public Vector3 startPosition;
    public Quaternion startRotation;
    [HideInInspector]
    public CharacterController cc;
    Vector3 mousePosition;
    public float returnSpeed = 0.8f;
    public bool isDraggable = true;
    public float minYpercent = 0.2f;
    public float maxYpercent = 0.1f;
    public float dragZ = -5f;
    public float startZ = -40f;
    /// <summary>
    /// Unless multiDrag is set, picking up a new ion drops the one held in lastPickup, which is
    /// shared by every instance.
    /// </summary>
    public static bool multiDrag;
    public static FH_DragIon lastPickup = null;

    void Start() {
        cc = gameObject.GetComponent<CharacterController>();
        // In the Observational condition, ions can never be picked up.
        if (Game.instance.options.condition == ResearchCondition.Observational) {
            isDraggable = false;
        }
        isDrag = false;
    }

    void Awake() {
        cc = gameObject.GetComponent<CharacterController>();
        transform.position = new Vector3(transform.position.x, transform.position.y, startZ);
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    void Update() {
        mousePosition = WELVEVELInput.instance.users[0].worldPosition;  // mouse
        // The world position is projected to screen pixels; any coordinate outside 0 to the screen
        // width or height counts as off screen.
        if (Camera.main.WorldToScreenPoint(this.transform.position).x < 0 || (
            Camera.main.WorldToScreenPoint(this.transform.position).x > Screen.width || (
            Camera.main.WorldToScreenPoint(this.transform.position).y < 0 || 
            Camera.main.WorldToScreenPoint(this.transform.position).y > Screen.height))) {

            Debug.Log(gameObject.name + " out of Frame - returning to start.");
            StartCoroutine("returnToStart");
        }
    }

    IEnumerator moveToMouse() {
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, dragZ);
        Vector3 flatMousePosition = new Vector3(mousePosition.x, mousePosition.y, dragZ);
        Vector3 flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, dragZ);
        Vector3 moveDelta = (flatMousePosition + offset - flatPosition).normalized;
        while (isDrag) {
            // We use move to avoid translating onto a non-visible depth.
            flatMousePosition = new Vector3(mousePosition.x, mousePosition.y, dragZ);
            flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, dragZ);
            moveDelta = flatMousePosition + offset - flatPosition;

            // Each frame it moves the full remaining gap to the pointer plus the offset, then pins
            // the depth to dragZ.
            cc.Move(moveDelta);
            this.transform.position = new Vector3(transform.position.x, transform.position.y, dragZ);
            yield return null;
        }
    }

    IEnumerator returnToStart() {
        isDrag = false;
        StopCoroutine("moveToMouse");
        transform.position = new Vector3(transform.position.x, transform.position.y, startZ);
        // Ends once within about 0.32 units (squared distance 0.1), then snaps exactly onto
        // startPosition.
        while ((transform.position - startPosition).sqrMagnitude > 0.1f) {
            Vector3 flatPosition = new Vector3(transform.position.x, transform.position.y, startZ);
            Vector3 moveDelta = Vector3.MoveTowards(flatPosition, startPosition, returnSpeed) - flatPosition;
            // Moves at most returnSpeed per frame toward the start.
            cc.Move(moveDelta);
            yield return null;
        }
        transform.position = startPosition;
        yield return null;
    }

    public void StopDrag() {
        isDrag = false;
        if (Game.instance.sounds.dragEnd != null) {
            AudioSource.PlayClipAtPoint(Game.instance.sounds.dragEnd, Camera.main.transform.position, Game.instance.options.FXVolume);
        }
        StopAllCoroutines();
        transform.position = new Vector3(transform.position.x, transform.position.y, startZ);
        // Drops near the screen edges are rejected: with a height of 1000, y below 200 or above
        // 900 sends the ion home and deactivates its particle.
        if (Camera.main.WorldToScreenPoint(this.transform.position).y < Screen.height * minYpercent) {
            transform.position = startPosition;
            transform.rotation = startRotation;
            this.gameObject.GetComponent<FH_ChargedParticle>().isActive = false;
        } else if (Camera.main.WorldToScreenPoint(this.transform.position).y > Screen.height - (Screen.height * maxYpercent)) {
            transform.position = startPosition;
            transform.rotation = startRotation;
            this.gameObject.GetComponent<FH_ChargedParticle>().isActive = false;
        } else {
            // A drop in the middle band places the ion at gameZ and activates it, so it starts
            // exerting force.
            transform.position = new Vector3(transform.position.x, transform.position.y, this.gameZ);
            transform.rotation = startRotation;
            this.gameObject.GetComponent<FH_ChargedParticle>().isActive = true;
        }
    }

    public void StartDrag() {
        StopAllCoroutines();
        if (!multiDrag && lastPickup != null && lastPickup != this) {
            lastPickup.StopDrag();
        }
        lastPickup = this;
        isDrag = true;
        if (Game.instance.sounds.dragStart != null) {
            AudioSource.PlayClipAtPoint(Game.instance.sounds.dragStart, Camera.main.transform.position, Game.instance.options.FXVolume);
        }
        StartCoroutine("moveToMouse");
    }

    public void OnMouseDown() {
    }

    public void OnMouseUp() {
        if (!Game.instance.acceptInputs) {
            return;
        }

        // While input is accepted, one click picks the ion up and the next drops it.
        if (isDrag) {
            StopDrag();
        } else if (isDraggable) {
            StartDrag();
        }
    }
}
