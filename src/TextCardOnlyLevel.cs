/*
 * Level that shows only a TextCardDeck and maps keys onto it each frame; Reset rewinds the deck
 * and shows or hides its buttons to match mouse mode.
 */
using UnityEngine;

public class TextCardOnlyLevel : Level {

	public TextCardDeck deck;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if( WELVEVELInput.instance.mouseMode ){
			WELVEVELInput.instance.ShowCursor();
		}else{
			WELVEVELInput.instance.HideCursor();
		}
	
		// Ctrl+arrow moves are forced past unfinished audio and logged as researcher actions; this
		// chain is separate from the one below, so Ctrl+Right and PageDown in the same frame both
		// move the deck.
		if( Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ){
			if( Input.GetKeyDown(KeyCode.RightArrow) ){
				if( WELVEVELData.instance != null ){
					WELVEVELData.instance.Log(Game.instance.userID, "ResearcherNextCard", string.Empty );
				}
				deck.NextCard(true);
			}
			else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
				if( WELVEVELData.instance != null ){
					WELVEVELData.instance.Log(Game.instance.userID, "ResearcherPreviousCard", string.Empty );
				}
				deck.PreviousCard(true);
			}
		}
		if( Input.GetKeyDown(KeyCode.PageDown) ){
			// PageDown is the only unforced move here, while PageUp is forced like the researcher
			// keys.
			deck.NextCard();
		}
		else if( Input.GetKeyDown(KeyCode.PageUp) ){
			deck.PreviousCard(true);
		}
		else if( Input.GetKeyDown(KeyCode.F5) ){
			deck.DisplayCard();
		}
		else if( Input.GetKeyDown(KeyCode.Space) ){
			deck.Pause();
		}
	}

	public override void Reset () {
		deck.Reset();
		if( WELVEVELInput.instance.mouseMode ){
			// Passing true includes inactive buttons, which is needed to find buttons that an
			// earlier non-mouse Reset hid.
			TextCardButton[] buttons = deck.gameObject.GetComponentsInChildren<TextCardButton>(true);
			for(int buttonIndex = 0; buttonIndex < buttons.Length; buttonIndex++) {
				buttons[buttonIndex].gameObject.SetActive(true);
			}
			WELVEVELInput.instance.ShowCursor();
		}
		else {
			TextCardButton[] buttons = deck.gameObject.GetComponentsInChildren<TextCardButton>();
			for(int buttonIndex = 0; buttonIndex < buttons.Length; buttonIndex++) {
				buttons[buttonIndex].gameObject.SetActive(false);
			}
			WELVEVELInput.instance.HideCursor();
		}
		Game.instance.acceptInputs = true;
		base.Reset();
	}

}
