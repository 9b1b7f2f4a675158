using UnityEngine;

/// <summary>
/// The input manager. Each frame it fills the mouse user from Input, sends OnHover(userIndex) to
/// what each user points at and places the user cursors. A motion sensor would fill the other users
/// and the skeletons; there is none here, so Kinected stays false and only the mouse user points.
/// </summary>
public class WELVEVELInput : MonoBehaviour {

	/// <summary>
	/// Joint positions as a motion sensor would report them.
	/// </summary>
	[System.Serializable]
	public class Skeleton
	{
		public Vector3 Head;
		public Vector3 CenterShoulders;
		public Vector3 RightHand;
		public Vector3 RightShoulder;
	}

	[System.Serializable]
	public class User
	{
		public Vector3 position; // screen pixels; z is the depth of the game plane, so ScreenToWorldPoint(position) lands on it
		public Vector3 worldPosition; // the point of the game plane under position
		public bool click; // button 0 went down this frame
		public bool clickHold; // button 0 is held
		public Skeleton localSkeleton = new Skeleton();
		public float armLength;
	}

	public static WELVEVELInput instance;

	public User[] users;
	public int mouseUser = 0;
	public bool Kinected = false;
	public bool mouseMode = true;
	public WELVEVELCursor[] cursors = new WELVEVELCursor[0]; // one per user, by index

	/// <summary>
	/// Game puts the camera 10 units in front of each level, so the game plane is 10 units deep.
	/// </summary>
	public float planeDistance = 10;

	bool[] cursorHidden;
	int mainHand; // the hand a sensor would drive the cursor with; 0 is the right hand

	// The users exist from Awake, since Level.Reset clears their clicks.
	void Awake () {
		instance = this;
		users = new User[Mathf.Max(1, cursors.Length)];
		for (int i = 0; i < users.Length; i++) {
			users[i] = new User();
		}
		cursorHidden = new bool[users.Length];
	}

	// Update is called once per frame
	void Update () {
		User mouse = users[mouseUser];
		mouse.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, planeDistance);
		mouse.worldPosition = Camera.main.ScreenToWorldPoint(mouse.position);
		mouse.click = Input.GetMouseButtonDown(0);
		mouse.clickHold = Input.GetMouseButton(0);

		for (int i = 0; i < users.Length; i++) {
			if (IsPointing(i)) {
				RaycastHit hit;
				if (Physics.Raycast(Camera.main.ScreenPointToRay(users[i].position), out hit)) {
					hit.collider.gameObject.SendMessage("OnHover", i, SendMessageOptions.DontRequireReceiver);
				}
			}
			UpdateCursor(i);
		}
	}

	// Without a sensor only the mouse user points at anything.
	bool IsPointing (int user) {
		return user == mouseUser || Kinected;
	}

	void UpdateCursor (int user) {
		if (user >= cursors.Length) return;
		cursors[user].transform.position = users[user].worldPosition;
		cursors[user].GetComponent<Renderer>().enabled = IsPointing(user) && !cursorHidden[user];
	}

	public void HideCursor () {
		HideCursor(true);
	}

	public void HideCursor (bool hide) {
		for (int i = 0; i < users.Length; i++) {
			HideCursor(i, hide);
		}
	}

	/// <summary>
	/// Hides (true) or shows (false) one user's cursor. The system pointer is left to the levels.
	/// </summary>
	public void HideCursor (int user, bool hide) {
		cursorHidden[user] = hide;
		UpdateCursor(user);
	}

	public void ShowCursor () {
		HideCursor(false);
	}

	public void SetMainHand (int hand) {
		mainHand = hand;
	}

	public static Vector2 relativeRectPosition (Vector2 point, Rect from, Rect to) {
		return relativeRectPosition(point, from, to, true);
	}

	/// <summary>
	/// Maps point linearly from the rect from into the rect to. With flipY (the default, for sensor
	/// and image coordinates, whose y runs downward) the top of from maps to the bottom of to; the
	/// mouse, whose y already runs upward like the world's, passes false.
	/// </summary>
	public static Vector2 relativeRectPosition (Vector2 point, Rect from, Rect to, bool flipY) {
		float tx = (point.x - from.x) / from.width;
		float ty = (point.y - from.y) / from.height;
		if (flipY) {
			ty = 1 - ty;
		}
		return new Vector2(to.x + tx * to.width, to.y + ty * to.height);
	}
}
