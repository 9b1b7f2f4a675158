/*
 * Card button that switches its material among the up, over and down textures and, on release,
 * sends functionMessageToSend to its parent; each action first checks Game.acceptInputs and
 * canClick.
 */
using UnityEngine;

public class TextCardButton : MonoBehaviour {

	public Texture2D upTexture;
	public Texture2D downTexture;
	public Texture2D overTexture;
	public string functionMessageToSend = "NextCard";
	public bool canClick = true;

	// Use this for initialization
	public void Start () {
		GetComponent<Renderer>().material.mainTexture = upTexture;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnHover(int userId){
		if( Game.instance.acceptInputs && canClick ) {
			if(overTexture != null){
				GetComponent<Renderer>().material.mainTexture = overTexture;
			}
			// userId indexes WELVEVELInput's cursor list, so it has to be a valid cursor index.
			WELVEVELInput.instance.cursors[userId].StartCoroutine("Hover");
		}
	}

	public void OnMouseDown(){
		if( Game.instance.acceptInputs && canClick && downTexture != null) {
			GetComponent<Renderer>().material.mainTexture = downTexture;
		}
	}

	public void OnMouseUp(){
		if(Game.instance.acceptInputs && canClick){
			if(upTexture != null){
				GetComponent<Renderer>().material.mainTexture = upTexture;
			}
			// The default message reaches TextCardDeck.NextCard when the parent holds the deck.
			transform.parent.SendMessage(functionMessageToSend);
		}
	}

}
