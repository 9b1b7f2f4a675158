using UnityEngine;

/// <summary>
/// Start and Update are empty, so this only holds otherParticle.
/// </summary>
public class ET_ShowForceVector : MonoBehaviour {

    public ET_ChargedParticle otherParticle;
    

	// Use this for initialization
	void Start () {



   

    }

    

    // Update is called once per frame
    void Update()
    {

    }

}
