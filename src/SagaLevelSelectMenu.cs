/*
 * Builds the saga level list. Start spawns a button for each level after index 0 under the table
 * and registers this menu with MenuManager. A button click pushes SagaLevelInfoMenu and
 * initializes it with the chosen level; DoBack pops this menu.
 */
using UnityEngine;

public class SagaLevelSelectMenu : BaseMenu
{
	[SerializeField] private UITable _Table;
	[SerializeField] private SagaLevelSelectButton _SagaLevelSelectButtonPrefab;
	
	
	private void Start()
	{
		// index 0 is main menu
		for (int i = 1, count = SagaManager.Instance.SagaLevels.Count; i < count; ++i)
		{
			SagaLevel sagaLevel = SagaManager.Instance.SagaLevels[i];
			SpawnButtonForLevel(sagaLevel);
			
			UserSagaLevelData userSagaLevelData = 
				PersistentPlayerData.Instance.GetUserSagaLevelData(sagaLevel.ID);
		}
		
		MenuManager.Instance.SetOnlyMenuIfOnlyMenu(this);
	}
	
	
	private void SpawnButtonForLevel(SagaLevel inSagaLevel)
	{
		SagaLevelSelectButton spawn =
			UnityEngine.Object.Instantiate(_SagaLevelSelectButtonPrefab) as SagaLevelSelectButton;
		
		spawn.Init(inSagaLevel, DoLevelSelect);
		
		// Reparenting keeps the world scale, so the local scale is set back to one afterwards.
		spawn.transform.parent = _Table.transform;
		spawn.transform.localScale = Vector3.one;
	}
	
	
	private void DoBack()
	{
		MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight, true);
	}
	
	
	private void OnDestroy()
	{
	}
		
	
	private void DoLevelSelect(SagaLevel inSagaLevel)
	{
		// The pushed menu is cast with 'as' and initialized right away, before the player can
		// interact with it.
		SagaLevelInfoMenu sagaLevelInfoMenu = 
			MenuManager.Instance.PushMenu(
				"SagaLevelInfoMenu",
				MenuTransitionType.ScrollInFromRight) as SagaLevelInfoMenu;
		
		sagaLevelInfoMenu.Init(inSagaLevel);
	}
}
