/*
 * Switches the centre crosshair between black and the thermal colour. It changes only from the
 * expected opposite colour, leaving any other tint untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairCenter : MonoBehaviour {

	public Color ThermalVisionColor;

	[SerializeField]
	private Image crosshairImage;
	
	public void displayThermalVision(bool isOn){
		if(isOn == true && crosshairImage.color == Color.black){
			crosshairImage.color = ThermalVisionColor;
		}
		else if(isOn == false && crosshairImage.color == ThermalVisionColor){
			crosshairImage.color = Color.black;
		}
	}
}
