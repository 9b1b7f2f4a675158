/*
 * Steps through an array of text cards, showing each card's image on the graphics renderer and
 * playing its voice-over on the required AudioSource. Navigation skips every card whose condition
 * is neither All nor the game's current option. Moving past either end passes control to the
 * game's next or previous section. Card events are logged to WELVEVELData when it exists.
 */
using UnityEngine;

[System.Serializable][RequireComponent(typeof(AudioSource))]
public class TextCardDeck : MonoBehaviour {
	
	public TextCard[] cards;
	
	public GameObject graphics;
	
	public int currentCard;
	
	public bool audioMustFinishBeforeAdvancing = true;

	// Use this for initialization
	void Start () {
	
	}
	
	public void DisplayCard(int cardNumber){
		// Out-of-range indices are pinned to the ends: with 5 cards, 7 shows card 4 and -2 shows
		// card 0.
		cardNumber = Mathf.Clamp(cardNumber, 0, (cards.Length - 1));
		TextCard card = cards[cardNumber];
		if( WELVEVELData.instance != null ){
			WELVEVELData.instance.Log(Game.instance.userID, "CardDisplayed", card.image != null ? card.image.name : string.Empty);
		}

		if( card.voiceOverAudio != null ){
			GetComponent<AudioSource>().clip = card.voiceOverAudio;
			GetComponent<AudioSource>().Play();
		}
		else {
			// A card with no audio stops the previous clip so it does not keep playing under the
			// new card.
			GetComponent<AudioSource>().Stop();
		}
		
		if( card.image != null ){
			graphics.GetComponent<Renderer>().material.mainTexture = card.image;
		}
	}

	public void Repeat() {
		if( WELVEVELData.instance != null ){
			WELVEVELData.instance.Log(Game.instance.userID, "CardAudioRestarted", string.Empty);
		}
		GetComponent<AudioSource>().Stop();
		// Calling Stop before Play makes the clip start again from the beginning.
		GetComponent<AudioSource>().Play();
	}

	public void DisplayCard() {
		WELVEVELInput.instance.ShowCursor();
		DisplayCard(currentCard);
	}
	
	public void Pause() {
		if( GetComponent<AudioSource>().isPlaying ){
			if( WELVEVELData.instance != null ){
				WELVEVELData.instance.Log (Game.instance.userID, "CardAudioPause", "Paused" );
			}
			GetComponent<AudioSource>().Pause();
		}
		else {
			if( WELVEVELData.instance != null ){
				WELVEVELData.instance.Log (Game.instance.userID, "CardAudioPause", "Resumed" );
			}
			GetComponent<AudioSource>().Play();
		}
	}
	
	public void NextCard(){
		NextCard(false);
	}

	public void NextCard(bool forceNext){
		// Unless the move is forced, a nonzero playback position counts as audio still running and
		// blocks it while audioMustFinishBeforeAdvancing is set.
		if( !forceNext && (GetComponent<AudioSource>().time != 0 && audioMustFinishBeforeAdvancing) ){
			if(Game.instance.sounds.failToAdvanceTextCard != null){
				AudioSource.PlayClipAtPoint(Game.instance.sounds.failToAdvanceTextCard, Camera.main.transform.position, Game.instance.options.FXVolume);
			}
			if( WELVEVELData.instance != null ){
				WELVEVELData.instance.Log(Game.instance.userID, "CardAdvanceFailed", "AudioStillPlaying");
			}
			return;
		}
		currentCard ++;
		// Example: with conditions [All, A, B] and option B, moving on from card 0 skips card 1
		// (A) and shows card 2.
		while( currentCard < cards.Length && (cards[currentCard].condition != ResearchCondition.All && cards[currentCard].condition != Game.instance.options.condition) ){
			currentCard ++;
		}
		if( currentCard >= cards.Length ){
			Game.instance.NextSection();
		}
		else{
			DisplayCard();
		}
	}

	public void PreviousCard(){
		PreviousCard(false);
	}

	public void PreviousCard(bool forcePrevious){
		if( !forcePrevious && (GetComponent<AudioSource>().time != 0 && audioMustFinishBeforeAdvancing) ){
			if(Game.instance.sounds.failToAdvanceTextCard != null){
				AudioSource.PlayClipAtPoint(Game.instance.sounds.failToAdvanceTextCard, Camera.main.transform.position, Game.instance.options.FXVolume);
			}
			return;
		}
		currentCard --;
		// The index test comes first, so cards[-1] is never read once the scan passes the start.
		while( currentCard >= 0 && (cards[currentCard].condition != ResearchCondition.All && cards[currentCard].condition != Game.instance.options.condition) ){
			currentCard --;
		}
		if( currentCard < 0 ){
			Game.instance.PreviousSection();
		}
		else{
			DisplayCard();
		}
	}
	
	public void ReturnToMainMenu(){
		Application.LoadLevel(0);
	}
	
	public void Reset() {
		// Moving on from before the first card shows the first card of this condition.
		currentCard = -1;
		NextCard(true);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
