/*
 * On first use, swaps this button's sprite with the source button's, then stays selected until
 * SetSelected(false) allows another swap.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapButtonImage : MonoBehaviour 
{
	[SerializeField]
	private Button sourceButton;
	[SerializeField]
	private bool isSelected;

	public void SwapImage()
	{
		if(!isSelected)
		{
			Sprite sp1 = GetComponent<Image>().sprite;
			Sprite sp2 = sourceButton != null ? sourceButton.GetComponent<Image>().sprite : null;
			
			// If either sprite side is missing, nothing swaps, but the button is still marked
			// selected.
			if(sp1 != null && sourceButton != null)
			{
				sourceButton.GetComponent<Image>().sprite = sp1;
				GetComponent<Image>().sprite = sp2;
			}
			SetSelected(true);
		}
	}

	public void SetSelected(bool selected)
	{
		isSelected = selected;
	}
}
