using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fork of a path-split tile. When the player reaches the chooser trigger, each path is offered
/// as a HUD choice button; the chosen path sets where the next tile streams in and the spline the
/// player walks to it. With no choice in _TimeToChoose seconds (or no HUD) the default path is taken.
/// </summary>
public class PathSwitcher : MonoBehaviour
{
    [Serializable]
    public class PathOption
    {
        /// <summary>
        /// Name of the HUD choice button's GameObject, e.g. "LeftChoiceButton".
        /// </summary>
        public string ChoiceButtonName;
        public Texture ChoiceTexture;
        /// <summary>
        /// Walked by the player once chosen; may be empty.
        /// </summary>
        public CurvySpline Spline;
        /// <summary>
        /// Exit pose of this path, relative to the tile, as LevelBase gives its default exit.
        /// </summary>
        public Vector3 NextTileOffset;
        public float NextTileYaw;
    }

    [SerializeField]
    private List<PathOption> _PathOptions = new List<PathOption>();

    [SerializeField]
    private int _DefaultPathIndex = 0;

    [SerializeField]
    private float _TimeToChoose = 3f;

    private bool _HasActivated;
    private bool _HasChosen;

    public void ActivateChoosers()
    {
        // The trigger may be entered more than once; the fork is offered once.
        if (_HasActivated)
        {
            return;
        }
        _HasActivated = true;

        HUDChoiceController choiceController = GetChoiceController();
        if (choiceController == null)
        {
            ChooseDefault();
            return;
        }
        foreach (PathOption option in _PathOptions)
        {
            PathOption chosenOption = option;
            choiceController.ShowChoice(option.ChoiceButtonName, new HUDChoiceController.ChoiceData(option.ChoiceTexture, () => Choose(chosenOption)));
        }
        Invoke("ChooseDefault", _TimeToChoose);
    }

    private HUDChoiceController GetChoiceController()
    {
        return NGUIGameHUD.Instance != null ? NGUIGameHUD.Instance.HUDChoiceController : null;
    }

    private void ChooseDefault()
    {
        if (!_HasChosen && _DefaultPathIndex < _PathOptions.Count)
        {
            PathOption option = _PathOptions[_DefaultPathIndex];
            Choose(option);
            HUDChoiceController choiceController = GetChoiceController();
            if (choiceController != null)
            {
                choiceController.ForceChoiceSelection(option.ChoiceButtonName);
            }
        }
    }

    private void Choose(PathOption inOption)
    {
        if (_HasChosen)
        {
            return;
        }
        _HasChosen = true;
        CancelInvoke("ChooseDefault");
        ProceduralStreamingManager.Instance.UpdateNextLevelPose(inOption);
        if (inOption.Spline != null)
        {
            MaxAxeGame.Instance.Player.StartWalkingOnSpline(inOption.Spline);
        }
    }
}
