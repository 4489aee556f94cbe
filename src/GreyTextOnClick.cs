/*
 * Tints its sibling Text blue-grey and half transparent on click, then a zero-delay Invoke of
 * resetButton puts back opaque white.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GreyTextOnClick : MonoBehaviour 
{

	private Text t;


	// Use this for initialization
	void Start () 
	{
		
		t = GetComponent<Text>();

	}

	public void resetButton()
	{
		
		t.color = new Color(1,1,1,1f);

	}

	public void OnClick()
	{
		
		t.color = new Color(0,143f/255f,1f,0.5f);
        Invoke("resetButton", 0f);

	}


}
