/*
 * On mouse release, sends Calculate up the hierarchy only while Game accepts inputs, logging the
 * outcome through WELVEVELData when that instance exists.
 */
using UnityEngine;

public class AL_CalculateButton : MonoBehaviour {
	
	public Texture2D upTexture;
	public Texture2D downTexture;
	
	
	public void OnMouseUp () {
		
		if (Game.instance.acceptInputs) {
			
			if (WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "AL_ClickedCalculate", string.Empty);
			
			SendMessageUpwards("Calculate");	
		}
		else
		{
			if (WELVEVELData.instance != null)
				WELVEVELData.instance.Log(Game.instance.userID, "AL_ClickedCalculateFailed", string.Empty);
			
		}
	}
}
