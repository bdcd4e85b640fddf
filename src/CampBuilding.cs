/*
 * Swaps a camp building between its unbuilt and built graphics objects when its state is set.
 */
using System;
using UnityEngine;

public class CampBuilding : MonoBehaviour
{
	[SerializeField]
	private CampBuildingType _Type;
	public CampBuildingType Type
	{
		get { return _Type; }
	}

	[SerializeField]
	private GameObject _UnbuiltGraphics;
	
	[SerializeField]
	private GameObject _BuiltGraphics;
	
	private CampBuildingState _State;
	public CampBuildingState State
	{
		set
		{
			_State = value;
			// Values other than Unbuilt and Built are stored but leave both graphics objects as
			// they were.
			switch (_State)
			{
			case CampBuildingState.Unbuilt:
				_UnbuiltGraphics.SetActive(true);
				_BuiltGraphics.SetActive(false);
				break;
			case CampBuildingState.Built:
				_UnbuiltGraphics.SetActive(false);
				_BuiltGraphics.SetActive(true);
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
