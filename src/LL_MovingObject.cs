/*
 * Scrolls each section along x at scrollRate per second while the level runs. Any section passing
 * the third section's starting x wraps back to the first section's starting x. This needs at least
 * three sections, with starting positions recorded in Start.
 */
using UnityEngine;

public class LL_MovingObject : MonoBehaviour {

	#region classes and custom types
	[System.Serializable]
	public class Section
	{
		public Transform section;
		public float startX;
	}
	#endregion

	#region variables for unity
	public Section[] sections;

	public LightningLevel level;

	public float scrollRate = 1.0f;
	#endregion

	#region MonoBehavior functions
	// Use this for initialization
	void Start () {
		// Falls back to a LightningLevel under Game when none is assigned.
		if (level == null) {
			level = Game.instance.gameObject.GetComponentInChildren<LightningLevel>();
		}

		for (int i = 0; i < sections.Length; i++) {
			sections[i].startX = sections[i].section.position.x;
		}

	}
	
	// Update is called once per frame
	void Update () {
		if (!level.isRunning) {
			return;
		}
		for (int i = 0; i < sections.Length; i++) {
			float tempX = sections[i].section.position.x + (scrollRate * Time.deltaTime);
			if(tempX > sections[2].startX)
			{
				tempX = sections[0].startX;
			}
			Vector3 newPos = new Vector3(tempX, sections[i].section.position.y, sections[i].section.position.z);
			sections[i].section.position = newPos;
		}
	}
	#endregion

	#region custom functions

	#endregion
}
