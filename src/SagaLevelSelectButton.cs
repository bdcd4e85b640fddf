/*
 * Level-list entry that shows a level's name and lights one star widget per saved star, up to the
 * widget count. It sends clicks to the callback given in Init, passing its level.
 */
using System;
using UnityEngine;

public class SagaLevelSelectButton : MonoBehaviour
{
	[SerializeField] private UILabel _NameLabel;
	[SerializeField] private UIWidget[] _StarWidgets;
	private SagaLevel _SagaLevel;
	private Action<SagaLevel> _OnClick;
	
	// Use this for initialization
	public void Init(SagaLevel inSagaLevel, Action<SagaLevel> inOnClick)
	{
		_SagaLevel = inSagaLevel;
		_NameLabel.text = inSagaLevel.Name;
		_OnClick = inOnClick;
		
		UserSagaLevelData userSagaLevelData = 
			PersistentPlayerData.Instance.GetUserSagaLevelData(inSagaLevel.ID);
		
		int starCount = Mathf.Min(userSagaLevelData.StarCount, _StarWidgets.Length);
		for (int i = 0; i < starCount; ++i)
		{
			_StarWidgets[i].color = Color.white;
		}
	}
	
	
	/// <summary>
	/// _OnClick is set only by Init, so Init must run before any click.
	/// </summary>
	private void OnClick()
	{
		_OnClick(_SagaLevel);
	}
}
