/*
 * Shows one saga level's name, its saved high score, its earned stars and the requirement for the
 * next star. Init must run before DoPlay, which starts the stored level by loading the main menu
 * scene in shop mode; DoBack pops this menu.
 */
using UnityEngine;

public class SagaLevelInfoMenu : BaseMenu
{
	private SagaLevel _SagaLevel;
	
	[SerializeField] private UILabel _LevelNameLabel;
	[SerializeField] private UILabel _ScoreLabel;
	[SerializeField] private UILabel _NextTaskLabel;
	[SerializeField] private UIWidget[] _StarWidgets;


	public void Init(SagaLevel inSagaLevel)
	{
		_SagaLevel = inSagaLevel;
		
		_LevelNameLabel.text = inSagaLevel.Name;
		
		// set the score
		UserSagaLevelData userSagaLevelData = 
			PersistentPlayerData.Instance.GetUserSagaLevelData(inSagaLevel.ID);
		
		// A high score of 0 counts as none, and the label is left blank.
		if (userSagaLevelData.HighScore > 0)
		{
			_ScoreLabel.text = "High Score: " + string.Format("{0:n0}", userSagaLevelData.HighScore);
		}
		else
		{
			_ScoreLabel.text = string.Empty;
		}
		
		// set the stars
		int starCount = Mathf.Min(userSagaLevelData.StarCount, _StarWidgets.Length);
		for (int i = 0; i < starCount; ++i)
		{
			_StarWidgets[i].color = Color.white;
		}
		
		
		// set the next star task
		if (starCount == 0)
		{
			_NextTaskLabel.text = string.Format(
				"To earn a star:\n{0}!",
				_SagaLevel.StarRequirementCollections[starCount].ToString());
		}
		else if (starCount < 3)
		{
			_NextTaskLabel.text = string.Format(
				"For more stars:\n{0}!",
				_SagaLevel.StarRequirementCollections[starCount].ToString());
		}
		else
		{
			_NextTaskLabel.text = "Max Stars!";
		}
	}
	
	
	private void DoPlay()
	{
		// clear up the level select stack
		MenuManager.Instance.ClearTopAndStack();
		
		SagaManager.Instance.SetNextSagaLevel(_SagaLevel);

		PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
		Application.LoadLevel("MainMenu");
	}
	
	
	private void DoBack()
	{
		MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight, true);
	}
}
