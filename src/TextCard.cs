using UnityEngine;

/// <summary>
/// One card of a TextCardDeck, shown only in its condition (All shows it in every one).
/// </summary>
[System.Serializable]
public class TextCard {
	public Texture2D image;
	public AudioClip voiceOverAudio;
	public ResearchCondition condition = ResearchCondition.All;
}
