/*
 * Builds a rows-by-cols grid of arrow objects under this transform in Start. Each call to
 * UpdateFieldArrows moves the viewer plane to the mouse and sets every arrow within
 * fieldViewerSize of it to the vector the universe field returns at that arrow's position. The
 * show, hide and update methods all walk the list that Start fills, so they need Start to have run
 * first.
 */
using System.Collections;
using UnityEngine;

public class FieldViewer : MonoBehaviour
{
    /// <summary>
    /// Holds the instantiated arrow GameObjects in creation order. It stays empty when vectorPrefab
    /// is not set.
    /// </summary>
    public ArrayList vectors;
    public UniversalField universe;

    public GameObject vectorPrefab;
    public GameObject fieldViewerPlane;

    public int rows = 10;
    public int cols = 10;
    public int spacing = 10;
    public float fieldViewerSize = 40;

    // Use this for initialization
    void Start()
    {
        CreateArrayList();
    }

    private void CreateArrayList()
    {
        vectors = new ArrayList();
        float xPos = 0;
        float yPos = 0;

        if (vectorPrefab != null)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    GameObject v = Instantiate(vectorPrefab) as GameObject;
                    // Each cell steps by spacing plus one unit, so with spacing 10 the column j=9
                    // sits at x=99.
                    xPos = j + j * spacing;
                    yPos = i + i * spacing;
                    v.transform.parent = this.transform;
                    v.transform.localPosition = new Vector3(xPos, yPos, 0);

                    vectors.Add(v);
                }
            }

            // xPos and yPos still hold the last cell's position, so shifting by half of them
            // centres the grid on where the object started. The default 10 by 10 grid moves by
            // 49.5 on each axis.
            transform.position -= new Vector3(xPos / 2, yPos / 2, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ShowFieldVectors()
    {
        foreach (GameObject g in vectors) {
            g.SetActive(true);
            fieldViewerPlane.SetActive(true);
        }
    }

    public void HideFieldArrows()
    {
        foreach (GameObject g in vectors) {
            g.SetActive(false);
            fieldViewerPlane.SetActive(false);
        }
    }

    private void FieldViewerTool()
    {
    }

    public void UpdateFieldArrows()
    {
        Camera c = Camera.main;
        // The mouse point is projected 20 units in front of the main camera. That point becomes
        // the plane's position and the centre of the visibility radius below.
        Vector3 mouse = c.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 20f));
        fieldViewerPlane.transform.position = mouse;

        foreach (GameObject g in vectors)
        {
            VectorArrow v = g.GetComponent("VectorArrow") as VectorArrow;
            Vector3 field = universe.fieldVectorAt(g.transform.position);

            // If arrow is outside of visible area (fieldViewerSize)
            if (Vector3.Distance(g.transform.position, mouse) > fieldViewerSize)
            {
                v.Enable(false);
            }
            // If there will be no arrow drawn, kill it.
            else if (field.magnitude == 0)
            {
                v.Enable(false);
            }
            else
            {
                // Make sure the arrow is enabled!
                v.Enable(true);

                // Kill too big values
                if (field.sqrMagnitude > 100000)
                    field = field.normalized * 1000;

                if (!v.GetComponent<Renderer>().enabled)
                {
                    v.enabled = true;
                }
                // A field whose squared length passed 100000 (length above about 316) now has
                // length 1000 in the same direction, so length 400 becomes 1000. Smaller fields
                // pass through unchanged.
                v.forceVector = field;
                v.UpdateVisuals();
            }
        }
    }
} // End of FieldViewer..
