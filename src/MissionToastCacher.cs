/*
 * On Awake, renders a mission display prefab through a camera into a RenderTexture and copies each
 * active mission's image into one of three Texture2D slots picked by mission difficulty, then
 * destroys its own GameObject. Textures fills over several frames while the coroutine runs.
 */
#define ALLOW_LOGGING

using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionToastCacher : MonoBehaviour
{
    [SerializeField] private NGUIMissionDisplay _MissionDisplayPrefab;
    [SerializeField] private Transform _MissionDisplayAnchor;
    [SerializeField] private Camera _Camera;

    [SerializeField] private int Width = 500;
    [SerializeField] private int Height = 100;

    private NGUIMissionDisplay _MissionDisplay;
    public List<Texture2D> Textures { get; private set; }

    private void Awake()
    {
        StartCoroutine(CacheMissionDisplays());
    }

    /// <summary>
    /// Each mission is initialized, given one frame to update, rendered, and read back at end of
    /// frame from RenderTexture.active. Missions of the same difficulty write the same slot, so the
    /// last one processed wins.
    /// </summary>
    public IEnumerator CacheMissionDisplays()
    {
        Textures = new List<Texture2D>();
        // A depth argument of 0 creates the target with no depth buffer.
        RenderTexture rt = new RenderTexture(Width, Height, 0);
        _Camera.targetTexture = rt;

        CreateMissionDisplay();

        int currencyIndex = 0;
        // One readable slot per difficulty; a Difficulty cast to an int above 2 would throw
        // ArgumentOutOfRangeException at the lookup below.
        while (currencyIndex < 3)
        {
            Textures.Add(new Texture2D(Width, Height, TextureFormat.ARGB32, false));
            currencyIndex++;
        }

        foreach (ActiveMissionData amd in PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData)
        {
            if (amd == null)
            {
                continue;
            }

            Mission m = amd.Mission;
            if (m == null)
            {
                continue;
            }

            Texture2D targetTexture = Textures[(int)m.Difficulty];

            _MissionDisplay.Init(m, true);
            yield return null;

            _Camera.Render();
            yield return new WaitForEndOfFrame();

            RenderTexture.active = _Camera.targetTexture;
            targetTexture.ReadPixels(new Rect(0, 0, Width, Height), 0, 0, false);
            targetTexture.Apply();
        }

        Destroy(gameObject);
    }

    private void CreateMissionDisplay()
    {
        _MissionDisplay = Instantiate(_MissionDisplayPrefab.gameObject).GetComponent<NGUIMissionDisplay>();
        _MissionDisplay.transform.parent = _MissionDisplayAnchor;
        _MissionDisplay.transform.localScale = Vector3.one;
        _MissionDisplay.transform.localPosition = Vector3.zero;
    }
}
