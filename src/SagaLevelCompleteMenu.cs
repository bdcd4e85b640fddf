using UnityEngine;

public class SagaLevelCompleteMenu : BaseMenu
{
	[SerializeField] private UILabel _TitleLabel;
	[SerializeField] private UILabel _LevelNameLabel;
	[SerializeField] private UILabel _ScoreLabel;
	[SerializeField] private UILabel _NextTaskLabel;
	[SerializeField] private UIWidget[] _StarWidgets;
	[SerializeField] private UILabel _TotalGoldLabel;
	
	

	void Start()
	{
		
	}
	
	
	public void Init(bool inIsPlayerAlive)
	{
		SagaLevel sagaLevel = SagaManager.Instance.CurrentSagaLevel;
		if (sagaLevel == null)
		{
			#if UNITY_EDITOR
			Debug.LogWarning(	"SagaLevelCompleteMenu: Didn't find a valid SagaLevel in SagaManager to init " + 
								"from. Falling back on first level.");
			#endif
			
			sagaLevel = SagaManager.Instance.SagaLevels[0];
		}
		
			
		_LevelNameLabel.text = sagaLevel.Name;
	
		Player player = MaxAxeGame.Instance.Player;
		float score = player.Score;
		_ScoreLabel.text = "Score: " + string.Format("{0:n0}", score);
		
		int starCount = 0;
		
		//set total gold
		_TotalGoldLabel.text = PersistentPlayerData.Instance.PlayerBank.GoldString;
		
		// figure out if we won
		if (inIsPlayerAlive)
		{
			// set the star count
			starCount = sagaLevel.CalculateRecentlyEarnedStarCount();
			
			// record the score and star count they just got
			UserSagaLevelData userSagaLevelData = new UserSagaLevelData(score, starCount);
			PersistentPlayerData.Instance.RecordSagaLevelData(sagaLevel.ID, userSagaLevelData);
				
			// light up the stars
			for (int i = 0; i < starCount; ++i)
			{
				_StarWidgets[i].color = Color.white;	
			}
			
			if (starCount > 0)
			{
				_TitleLabel.text = "A Winner Is You!";
			}
			else
			{
				_TitleLabel.text = "Maybe next time!";
			}
			
			// set what need for next star
			if (starCount < 3)
			{
				_NextTaskLabel.text = string.Format(
					"For more stars:\n{0}!",
					sagaLevel.StarRequirementCollections[starCount].ToString());
			}
			else
			{
				_NextTaskLabel.text = "Max Stars!";
			}
		}
		else
		{
			_TitleLabel.text = "You dead!";
			_NextTaskLabel.text = "You must survive to earn stars!";
		}

		// hide the HUD
		if (MaxAxeGame.Instance != null && MaxAxeGame.Instance.HUD != null)
		{
			MaxAxeGame.Instance.HUD.ShouldShow = false;
		}
	}
	
	
	private void DoReplay()
	{
        DoShop();        
	}
	
	
	private void DoHome()
	{
		SagaManager.Instance.SetNextSagaLevel(null);
		Application.LoadLevel("MainMenu");
	}
	
	
	private void DoShop()
	{
		PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
		Application.LoadLevel("MainMenu");
	}
	
	
	private void DoLevelSelect()
	{
		MenuManager.Instance.PushMenu("SagaLevelSelectMenu", 
			MenuTransitionType.ScrollInFromLeft);
	}
}
