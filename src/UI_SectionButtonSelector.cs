using UnityEngine;
using UnityEngine.UI;

public class UI_SectionButtonSelector : MonoBehaviour
{
    public int LevelToSend;
    public GameObject MySlider;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateSlider()
    {
        // Slider.value clamps to the slider's range and fires onValueChanged only when the value
        // actually changes.
        MySlider.GetComponent<Slider>().value = LevelToSend;
    }
}
