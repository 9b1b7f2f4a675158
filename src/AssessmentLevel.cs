/*
 * Holds one assessment question's settings: arrows, lines or neither, how many arrows, dot options
 * and the instruction text. Reset pushes these into the shared arrow maker and line drawer on
 * AssessmentLevelManager.instance. Update rewrites the instruction text every frame.
 */
using UnityEngine;

public class AssessmentLevel : MonoBehaviour {
	public LineDraw lineDraw;
	//Instructions
	public string instructionText;
	
	//Drawing
	public bool drawArrows;
	public bool drawLines;
	public bool showDotsOnLines;
	int arrowCounter = 0;
	public int numberOfArrows = 1;
	public GameObject arrowParent;
	
	//Line Dots
	public int mouseDotColor;
	
	
	void Start () {
	}
	
	void Update () {
		AssessmentLevelManager.instance.instructionText.text = instructionText;
	}
	
	public void Reset()  {
		if (drawArrows) {
			if (arrowParent != null) {
				// The copy group is consumed by the arrow maker on the next arrow release.
				AssessmentLevelManager.instance.arrowMaker.SaveCopy(arrowParent); //Tells the arrow maker to save copies to this group
			}
			AssessmentLevelManager.instance.arrowMaker.Draw(numberOfArrows);
		}
		else {
			AssessmentLevelManager.instance.arrowMaker.Stop();
		}

			
		if (drawLines)  {
			AssessmentLevelManager.instance.lineDraw.Draw();
			// The colour is read when the next stroke starts its mouse dot: a value above 0 gives
			// red, otherwise blue.
			AssessmentLevelManager.instance.lineDraw.mouseDotColor = mouseDotColor;
			if (showDotsOnLines) {
				AssessmentLevelManager.instance.lineDraw.showSpheres = true;
			}
			else {
				AssessmentLevelManager.instance.lineDraw.showSpheres = false;
			}
		}
		else {
			AssessmentLevelManager.instance.lineDraw.StopDrawing();
		}
		
		AssessmentLevelManager.instance.instructionText.text = instructionText;
	}
}
