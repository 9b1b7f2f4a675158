/*
 * A click target whose actions all require Game.instance.acceptInputs and canClick. Hover starts
 * the user's cursor "Hover" coroutine, press tints the material red, and release sends
 * functionMessageToSend to the parent.
 */
using UnityEngine;

public class EquationButton : MonoBehaviour {

	public string functionMessageToSend = "NextCard";

	public bool canClick = true;
	
	public void Start()
	{
	}


void Update()
	{
	}
	
	public void OnHover(int userId)
	{
		if(Game.instance.acceptInputs && canClick)
			WELVEVELInput.instance.cursors[userId].StartCoroutine("Hover");
	}
	
	
	public void OnMouseDown()
	{
		if(Game.instance.acceptInputs && canClick)
			GetComponent<Renderer>().material.color = Color.red;
	}
	
	public void OnMouseUp() 
	{
		if(Game.instance.acceptInputs && canClick)
			transform.parent.SendMessage(functionMessageToSend);
	}
}
