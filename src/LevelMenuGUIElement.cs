/*
 * Represents one level button. setStatus picks the sprite and colours for the locked, available or
 * finished state and records the state that isUnlocked reads. setDotLevel lights up to three dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMenuGUIElement : MonoBehaviour 
{
	
	public Image[] 		dotsImage;
	public Image 		levelStatusImage;
	public Image 		lineImage;
	public Text 		textNumber;
	
	public Sprite[]		levelStatusSprites;
	
	public bool         isBonus;

    public GreyTextOnClick onClickNumber;
	
	private int			status; //0 - lock; 1 - unlocked; 2 - finished
	
	public void clicked()
	{

        if (onClickNumber)
        {
            onClickNumber.OnClick();           
        }
	}

	/// <summary>
	/// Greys all three dots, then whitens the first level of them: 2 gives white, white, grey; 3 or
	/// more lights all of them, 0 or below none.
	/// </summary>
	public void setDotLevel(int level)
	{

		Color lockedColor = Color.gray;

		for (int i=0; i<3; i++)
		{
			dotsImage[i].color = lockedColor;
		}

		for (int i=0; i<3; i++)
		{
			
			if (i<level)
			{
				dotsImage[i].color	= Color.white;

			}
		}

	}
	
	/// <summary>
	/// Finished levels count as unlocked too; only status 0 is locked.
	/// </summary>
	public bool	isUnlocked()
	{
		
		if (status == 0)
			return false;
		return true;
		
	}
	
	public void setStatus(LevelStatus status_)
	{

		switch (status_)
		{
		
			case LevelStatus.LS_OFF:
			Color tmpColor1 = new Color(0.5f,0.5f,0.5f,0.5f);
			
			// Bonus buttons leave lineImage untouched in every state.
			if (!isBonus)
				lineImage.color = tmpColor1;
			levelStatusImage.sprite = levelStatusSprites[0];
			levelStatusImage.color = tmpColor1;
			status = 0;

			if (textNumber != null)
			{
				textNumber.color = new Color(1,1,1, 0.5f);
			}

			break;
			
			// Available and finished share sprite 1 and differ only in colour: opaque grey versus
			// white.
			case LevelStatus.LS_AVAILABLE:
			Color tmpColor2 = new Color(0.5f,0.5f,0.5f,1f);
			
			if (!isBonus)
				lineImage.color = tmpColor2;
			levelStatusImage.sprite = levelStatusSprites[1];
			levelStatusImage.color = tmpColor2;
			status = 1;
			if (textNumber != null)
			{
				textNumber.color = new Color(1,1,1,1);
			}

			break;
			
			case LevelStatus.LS_FINISHED:
			Color tmpColor3 = new Color(1f,1f,1f,1f);
			
			if (!isBonus)
				lineImage.color = tmpColor3;
			levelStatusImage.sprite = levelStatusSprites[1];
			levelStatusImage.color = tmpColor3;
			status = 2;
			if (textNumber != null)
			{
				textNumber.color = new Color(1,1,1,1);
			}

			break;

		}

	}
}
