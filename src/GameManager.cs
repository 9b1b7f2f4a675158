/*
 * GameManager is a singleton sandbox controller for charged particles in a UniversalField. On each
 * frame it copies kMod into the static kModifier, handles mouse picking and dragging, and answers
 * keys. A clicked particle is taken out of the universe and tagged "selected" while it follows the
 * mouse, then put back with zero velocity on release. Keys toggle field arrows, pause through
 * Time.timeScale, toggle bondElectrons and tell each particle, cycle cameras, and spawn particles
 * at the cursor on the z=0 plane.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager instance;

    public FieldViewer fieldViewer;
    public UniversalField universe;

    public GameObject userInterface;

    public ChargedParticle tempParticle;
    public ChargedParticle tempParticle2;

    public GameObject particlePrefab;

    public GameObject[] cameras = null;

    public string gameOverURL = "http://gameover.example";

    /// <summary>
    /// Novice and Easy both equal 1, and Hard and Expert both equal 3, so comparing by value cannot
    /// tell those pairs apart.
    /// </summary>
    public enum Difficulty
    {
        Novice = 1,
        Easy = 1,
        Medium = 2,
        Hard = 3,
        Expert = 3
    }

    public Difficulty difficulty = Difficulty.Medium;

    public bool mouseMode = true;

    /// <summary>
    /// Overwritten with the instance field kMod on every Update, so a value written directly to
    /// kModifier lasts at most one frame.
    /// </summary>
    public static float kModifier = 1f;
    public float timeModifier = 1f;
    public float kMod = 1f;

    public bool fieldViewerMode = true;

    /// <summary>
    /// MouseClick captures screenPoint and offset. screenPoint.z keeps the particle's depth from
    /// the camera, and offset keeps the grab point, so the particle does not jump to the cursor.
    /// </summary>
    Vector3 screenPoint;
    Vector3 offset;
    Vector3 scanPos;
    RaycastHit hit;

    public static bool pause = false;
    public bool bondElectrons = false;

    /// <summary>
    /// The particle being dragged, or null. It carries the "selected" tag while held.
    /// </summary>
    GameObject select;

    int currentCam = 0;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        kModifier = kMod;

        // On the press frame a particle is picked, on held frames it is dragged, and on the first
        // frame after release it is dropped. The click frame itself therefore does not move the
        // particle.
        if (Input.GetMouseButtonDown(0))
        {
            MouseClick();
        }
        else if (Input.GetMouseButton(0))
            GrabParticle();
        else if (select != null)
        {
            ChargedParticle particle = select.GetComponent<ChargedParticle>();
            // Velocity is zeroed so the dropped particle does not keep motion from before it was
            // picked. It rejoins the universe only now, having been removed in MouseClick.
            particle.Velocity = Vector3.zero;
            universe.AddParticle(particle);
            particle.universe = universe;
            select.tag = "none";
            select = null;
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            ChangeCamera();
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            fieldViewerMode = !fieldViewerMode;
            if (!fieldViewerMode)
                fieldViewer.HideFieldArrows();
            else
                fieldViewer.ShowFieldVectors();
        }

        // The arrows refresh on every frame while the mode is on, even when nothing has moved.
        if (fieldViewerMode)
            fieldViewer.UpdateFieldArrows();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Time.timeScale 0 does not stop Update, so Space still works to unpause. A grey
            // background marks the paused state.
            pause = !pause;
            if (pause)
            {
                Time.timeScale = 0;
                Camera.main.backgroundColor = Color.grey;
            }
            else
            {
                Time.timeScale = 1;
                Camera.main.backgroundColor = Color.black;
            }
        }


        if(Input.GetKeyDown(KeyCode.Q))
        {
            bondElectrons = !bondElectrons;
            Debug.Log("MERGING ELECTRONS = " + bondElectrons);
            // Each particle gets OnChange after the flag flips, so all of them react to the new
            // bondElectrons value.
            for (int i = 0; i < universe.particles.Count; i++)
            {
                ChargedParticle cp = universe.particles[i] as ChargedParticle;
                cp.OnChange();
            }
        }

        // Keypad3 and Keypad7 each spawn a particle with negativeCharges 3, Keypad9 one with
        // positiveCharges 3, Keypad6 one with positiveCharges 1, and Keypad4 one with
        // negativeCharges 1.
        if(Input.GetKeyDown(KeyCode.Keypad3))
        {
            // Using the camera's distance from z=0 as depth gives a world point on that plane.
            // With the camera at z=-10, the depth is 10. z is then forced to 0.
            Vector3 scan = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Mathf.Abs(Camera.main.transform.position.z)));
            scan = new Vector3(scan.x, scan.y, 0);

            GameObject g = (GameObject)Instantiate(particlePrefab, scan, Quaternion.identity);
            ChargedParticle p = g.GetComponent("ChargedParticle") as ChargedParticle;
            p.negativeCharges = 3;
            p.universe = this.universe;
            universe.AddParticle(p);
            // OnChange comes after the charges, universe and membership are set, so the particle
            // reacts to its final state.
            p.OnChange();

            // Refreshes only if the viewer component is enabled, separately from fieldViewerMode.
            if (fieldViewer != null && fieldViewer.enabled)
            {
                fieldViewer.UpdateFieldArrows();
            }
        }

        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            Vector3 scan = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Mathf.Abs(Camera.main.transform.position.z)));
            scan = new Vector3(scan.x, scan.y, 0);

            GameObject g = (GameObject)Instantiate(particlePrefab, scan, Quaternion.identity);
            ChargedParticle p = g.GetComponent("ChargedParticle") as ChargedParticle;
            p.negativeCharges = 3;
            p.universe = this.universe;
            universe.AddParticle(p);
            p.OnChange();

            if (fieldViewer != null && fieldViewer.enabled)
            {
                fieldViewer.UpdateFieldArrows();
            }
        }

        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            Vector3 scan = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Mathf.Abs(Camera.main.transform.position.z)));
            scan = new Vector3(scan.x, scan.y, 0);

            GameObject g = (GameObject)Instantiate(particlePrefab, scan, Quaternion.identity);
            ChargedParticle p = g.GetComponent("ChargedParticle") as ChargedParticle;
            p.positiveCharges = 3;
            p.universe = this.universe;
            universe.AddParticle(p);
            p.OnChange();

            if (fieldViewer != null && fieldViewer.enabled)
            {
                fieldViewer.UpdateFieldArrows();
            }
        }

        if (Input.GetKeyDown(KeyCode.Keypad6))
        {
            Vector3 scan = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Mathf.Abs(Camera.main.transform.position.z)));
            scan = new Vector3(scan.x, scan.y, 0);

            GameObject g = (GameObject)Instantiate(particlePrefab, scan, Quaternion.identity);
            ChargedParticle p = g.GetComponent("ChargedParticle") as ChargedParticle;
            p.positiveCharges = 1;
            p.universe = this.universe;
            universe.AddParticle(p);
            p.OnChange();

            if (fieldViewer != null && fieldViewer.enabled)
            {
                fieldViewer.UpdateFieldArrows();
            }
        }

        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            Vector3 scan = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Mathf.Abs(Camera.main.transform.position.z)));
            scan = new Vector3(scan.x, scan.y, 0);

            GameObject g = (GameObject)Instantiate(particlePrefab, scan, Quaternion.identity);
            ChargedParticle p = g.GetComponent("ChargedParticle") as ChargedParticle;
            p.negativeCharges = 1;
            p.universe = this.universe;
            universe.AddParticle(p);
            p.OnChange();

            if (fieldViewer != null && fieldViewer.enabled)
            {
                fieldViewer.UpdateFieldArrows();
            }
        }
    }

    /// <summary>
    /// Only colliders carrying a ChargedParticle are picked. The previous selection's tag is
    /// cleared first, so at most one object has the "selected" tag.
    /// </summary>
    void MouseClick()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
                 if (hit.collider.gameObject.GetComponent<ChargedParticle>() != null)
                { 
                    if(select!=null)
                     select.tag = "none";
                    select = hit.collider.gameObject;
                    select.tag = "selected";
                    ChargedParticle particle = select.GetComponent<ChargedParticle>();
                    // Leaving the universe while dragged keeps the particle out of the universe's
                    // particle list until release.
                    universe.RemoveParticle(particle);
                    scanPos = select.transform.position;
                     screenPoint = Camera.main.WorldToScreenPoint(scanPos);
                    offset = scanPos - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
                }

        }
    }

    /// <summary>
    /// Unity calls this only for drags on this object's own collider. It moves whatever is
    /// selected.
    /// </summary>
    void OnMouseDrag()
    {
        GrabParticle();
    }

    /// <summary>
    /// The target position is computed even when nothing is selected, but it is applied only if
    /// select is set.
    /// </summary>
    void GrabParticle()
    {
        Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
        Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;

        if (select != null)
        {
            select.transform.position = curPosition;
        }
    }

    /// <summary>
    /// Wraps around: with 3 cameras the order is 0, 1, 2, 0. The cameras array must not be empty.
    /// </summary>
    void ChangeCamera()
    {
        cameras[currentCam].SetActive(false);
        currentCam++;
        if (currentCam >= cameras.Length)
            currentCam = 0;
        cameras[currentCam].SetActive(true);

    }

    void Win()
    {

    }

    void Lose()
    {

    }

    bool Reset()
    {
        return true;
    }

    void Quit()
    {

        // In the web player the page is sent to gameOverURL through JavaScript before
        // Application.Quit is called.
        if (Application.isWebPlayer)
            Application.ExternalEval("document.location='" + gameOverURL + "';");

        Application.Quit();
    }

}
