/*
 * Treats a moving particle that enters this trigger as a solved board and hands it to the level's
 * success coroutine, and can send back a placed particle dropped inside; Awake keeps the spawn
 * position that ResetPosition restores.
 */
using UnityEngine;

public class FH_Target : MonoBehaviour {
	public FieldHockeyLevel level;
	public FH_FieldHockeyBoard board;
	public Vector3 startPosition;
  
  public bool canWePlaceAtomsInsideTarget = true;

	// Use this for initialization
	void Awake () {
		startPosition = transform.position;
	}

	void Start () {
		if(board == null)
		{
			board = transform.parent.GetComponent<FH_FieldHockeyBoard>();
			if(board == null)
			{
				Debug.Log("ERROR: Target does not have a board, nor is it the child of one.");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
  
  /// <summary>
  /// Runs on every physics step while another collider overlaps this trigger, so the checks below
  /// repeat until the particle leaves or is disabled.
  /// </summary>
  void OnTriggerStay(Collider other)
  {
      FH_ChargedParticle particle = other.gameObject.GetComponent<FH_ChargedParticle>();
      if (particle != null && particle.gameObject != null)
      {
        
          if (particle.isFree)
          {
              particle.StopAllCoroutines();
              particle.transform.position = this.transform.position;
              
              // StartCoroutine runs DoSuccess to its first yield before the next line runs, so its
              // log and effect still see the particle active and at the target position.
              level.StartCoroutine("DoSuccess",particle);
              particle.gameObject.SetActive(false);
          }
          else
          {
            if(Game.instance.acceptInputs == false ||
               Game.instance.options.condition == ResearchCondition.Observational ||
               canWePlaceAtomsInsideTarget == true)
            {
              //Do nothing, we're just helping them get to the target here!              
            }
            else
            {
              // Only an ion that is not being dragged is reset, so the player can still carry an
              // ion across the target.
              FH_DragIon dragIon = particle.GetComponent<FH_DragIon>();
              if(dragIon != null && dragIon.isDrag == false)
              {
                dragIon.isDrag = false;
                particle.gameObject.BroadcastMessage("Reset");
              }
            }
          }
          
      }
  }
  
	public void ResetPosition()
	{
		transform.position = startPosition;
		transform.rotation = Quaternion.identity;
	}
}
