/*
 * Highlights the child image that matches a 1-based slider value and shows its number and label.
 * It remembers the last highlighted child so the next update can reset it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SectionIndicator : MonoBehaviour
{
    public bool IsSingleton;
    public Color UnselectColor;
    public Color SelectColor;
    public Text myText;
    public Text myLabel;
    public Slider mySlider;
    public string[] LevelLabels;
    public Vector3 Upscale;
    private int _LastChild;

    // Use this for initialization
    void Start ()
    {
        _LastChild = 0;
        if (IsSingleton)
        {
            // As a single section, the number and label are hidden.
            myText.gameObject.SetActive(false);
            myLabel.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        // Fixes a second event update bug where Section_2 is default
        // despite the slider being at 1
        gameObject.transform.GetChild(_LastChild).GetComponent<Image>().color = SelectColor;
        gameObject.transform.GetChild(_LastChild).localScale = Upscale;
    }

	// Update is called once per frame
	void Update () {
		
	}

    public void UpdateTextFromSlider()
    {
        myText.text = mySlider.value.ToString();
        // Slider value 1 maps to LevelLabels[0] and child 0, so the labels and children must cover
        // every slider value.
        myLabel.text = LevelLabels[(int)mySlider.value - 1];
        gameObject.transform.GetChild((int)mySlider.value - 1).GetComponent<Image>().color = SelectColor;
        gameObject.transform.GetChild((int)mySlider.value - 1).localScale = Upscale;

        gameObject.transform.GetChild(_LastChild).GetComponent<Image>().color = UnselectColor;
        gameObject.transform.GetChild(_LastChild).localScale = new Vector3(1, 1, 1);

        // Stored for the next call, which resets this child to UnselectColor and unit scale.
        _LastChild = (int)mySlider.value - 1;
    }
}
