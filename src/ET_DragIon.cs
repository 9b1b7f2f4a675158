/*
 * Lets a player pick up a particle with one click, carry it after the pointer and drop it with a
 * second click. A particle that hits a non-particle object while not dragged is sent back to its
 * start. Awake records the start point at depth _kludgeFloat and then scatters the object randomly
 * around it. Update reads the pointer position, the moveToMouse coroutine drives the
 * CharacterController toward it while isDrag is set, and FixedUpdate holds z at _kludgeFloat. Drag
 * starts and ends are logged and can play sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ET_DragIon : MonoBehaviour
{
    [HideInInspector]
    public CharacterController cc;

    void Start()
    {
        cc = this.gameObject.GetComponent<CharacterController>();
        // In the Observational condition dragging is off, so OnMouseUp ignores clicks.
        if (Game.instance.options.condition == ResearchCondition.Observational)
        {
            isDraggable = false;
        }
        isDrag = false;
    }

    // Use this for initialization
    private void Awake()
    {
        cc = this.gameObject.GetComponent<CharacterController>();
        //Throw in a z depth since we want to move these objects
        startPosition = new Vector3(transform.position.x, transform.position.y, _kludgeFloat);
        // With RandomStartModifier (1, 0.5, 0) at (2, 3), x lands in [1, 3] and y in [2.5, 3.5].
        // startPosition keeps the unscattered point, so returnToStart goes there and not to the
        // scattered spot.
        this.transform.position = SetRandomPosition(transform.position);


    }

    private float GetRandomOffset(float _b)
    {
        return Random.Range(-_b, _b);
    }

    public Vector3 SetRandomPosition(Vector3 _v)
    {
        return new Vector3(GetRandomOffset(RandomStartModifier.x) + _v.x, GetRandomOffset(RandomStartModifier.y) + _v.y, _kludgeFloat);
    }


    private void Update()
    {
        // Only the first user's pointer drives dragging, while the log lines in OnMouseUp read the
        // mouseUser entry.
        mousePosition = WELVEVELInput.instance.users[0].worldPosition;
    }

    void FixedUpdate()
    {
        // Resetting z every physics step keeps drags and collisions in the one plane.
        Vector3 positionFixed = new Vector3(this.transform.position.x, this.transform.position.y, _kludgeFloat);
        this.transform.position = positionFixed;
    }

    IEnumerator moveToMouse()
    {
        Vector3 flatMousePosition = new Vector3(mousePosition.x, mousePosition.y, startPosition.z);
        Vector3 flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z);
        Vector3 moveDelta = flatMousePosition + offset - flatPosition;
        while (isDrag)
        {
            flatMousePosition = new Vector3(mousePosition.x, mousePosition.y, _kludgeFloat);
            flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, _kludgeFloat);


            // Each frame the controller is asked to cover the whole remaining gap to the pointer,
            // so the object jumps to the pointer unless a collision blocks it.
            moveDelta = flatMousePosition - flatPosition;

            cc.Move(moveDelta);
            yield return null;
        }

        StopAllCoroutines();
    }


    IEnumerator returnToStart()
    {
        isDrag = false;
        StopCoroutine("moveToMouse");
        Debug.Log("RETURNTOSTART() CALLED");
        // Moves at most returnSpeed toward the start each frame, then snaps exactly once within
        // sqrt(0.1), about 0.32 units.
        while ((this.transform.position - startPosition).sqrMagnitude > 0.1f)
        {
            Vector3 flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z);
            // MoveTowards caps each step at returnSpeed, so from 4 units away at 0.8 the object
            // arrives on the fifth frame and the loop ends.
            Vector3 moveDelta = Vector3.MoveTowards(flatPosition, startPosition, returnSpeed) - flatPosition;

            cc.Move(moveDelta);
            yield return null;
        }
        this.transform.position = startPosition;
        yield return null;
    }


    public void OnMouseUp()
    {
        Debug.Log("MOUSE UP ON " + gameObject.name);
        if (Game.instance.acceptInputs && isDraggable)
        {
            // A second click ends the drag, stops the follow coroutine and puts z back at the
            // start depth.
            if (isDrag)
            {
                this.isDrag = false;

                if (Game.instance.sounds.dragEnd != null)
                {
                    AudioSource.PlayClipAtPoint(Game.instance.sounds.dragEnd, Camera.main.transform.position, Game.instance.options.FXVolume);
                }

                if (WELVEVELData.instance != null)
                {
                    WELVEVELData.instance.Log(Game.instance.userID, "ET_DragEnd", gameObject.name + "|" + WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition);
                }

                StopAllCoroutines();
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z);
            }
            else
            {
                if (WELVEVELData.instance != null)
                {
                    WELVEVELData.instance.Log(Game.instance.userID, "ET_DragStart", gameObject.name + "|" + WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition);
                }
                // A first click starts following the pointer.
                isDrag = true;
                StartCoroutine("moveToMouse");
                if (Game.instance.sounds.dragStart != null)
                {
                    AudioSource.PlayClipAtPoint(Game.instance.sounds.dragStart, Camera.main.transform.position, Game.instance.options.FXVolume);
                }
            }
        }
    }

    public void OnMouseDrag()
    {
    }

    public void OnMouseDown()
    {
    }

    void OnCollisionEnter(Collision other)
    {
        //We dont want some crashing lag
        if (!isDrag)
        {
            Debug.Log("CRASH");
            if (other.gameObject.GetComponent<ET_ChargedParticle>() == null)
            {
                StopAllCoroutines();
                isDrag = false;
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                StartCoroutine("returnToStart");
            }
            else
            {
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                Debug.Log("PARTICLE CRASH");
            }

        }
    }

    /// <summary>
    /// Set by the starting click and cleared by the ending click, returnToStart or a collision with
    /// a non-particle.
    /// </summary>
    public bool isDrag;
    public Vector3 offset;
    public Vector3 startPosition;
    /// <summary>
    /// Fixed z depth used for the start point, the scattered position and every physics step.
    /// </summary>
    public float _kludgeFloat;

    /// <summary>
    /// Largest distance moved per frame toward the start, not per second.
    /// </summary>
    public float returnSpeed = .8f;
    public bool isDraggable = true;

    private Vector3 moveDirection = Vector3.zero;

    public Vector3 RandomStartModifier;

    private Vector3 mousePosition;
}
