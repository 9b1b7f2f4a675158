using UnityEngine;

/// <summary>
/// Holds dragon image references set in the inspector. It has no behaviour of its own.
/// </summary>
public class UI_DragonIndexer : MonoBehaviour
{
    public GameObject[] _DragonImages;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
