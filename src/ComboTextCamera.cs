/*
 * Renders a GUIText into its own render texture on demand. Setting Text enables the camera; after
 * the next render, OnPostRender waits for the end of the frame, disables the camera and fires
 * OnFinishedRenderingTexture once. An optional shadow copy gets the same text in black.
 */
using UnityEngine;
using System.Collections;

public class ComboTextCamera : MonoBehaviour
{
    [SerializeField]
    private GUIText GUIText;
    
    private GUIText _ShadowGUIText;
    
    [SerializeField]
    private int _TextureWidth = 640;
    
    [SerializeField]
    private int _TextureHeight = 128;
    
    public RenderTexture RenderTexture
    {
        get;
        private set;
    }
    
    public string Text
    {
        set
        {
            if (GUIText != null)
            {
                GUIText.text = value;
                camera.enabled = true;
            }

            if (_ShadowGUIText != null)
            {
                _ShadowGUIText.text = string.Format("<color=black>{0}</color>", value);
            }
        }
    }

    public System.Action OnFinishedRenderingTexture;
    
    public bool ShouldShadow
    {
        set
        {
            if (value && _ShadowGUIText == null)
            {
                _ShadowGUIText = ((GameObject)Instantiate(GUIText.gameObject)).GetComponent<GUIText>();
                _ShadowGUIText.transform.parent = GUIText.transform.parent;
                // Offsets the copy 3 texels right and down and 1 unit in z; positions are viewport
                // fractions, hence the division by texture size.
                _ShadowGUIText.transform.position += new Vector3(3.0f / _TextureWidth, -3.0f / _TextureHeight, -1.0f);
            }
        }
    }

    public void CreateRenderTexture()
    {
        // Depth 0 creates the texture without a depth buffer.
        RenderTexture = new RenderTexture(_TextureWidth, _TextureHeight, 0);
        camera.targetTexture = RenderTexture;
    }
    
    private void Start()
    {
    }

    public void AdjustForAsian()
    {
        GUIText.font = SharedUI.Instance.AsianFont;
        // Integer math, so a size of 25 becomes 20.
        GUIText.fontSize = GUIText.fontSize * 8 / 10;
        GUIText.transform.position += new Vector3(0.0f, -16.0f / _TextureHeight, 0.0f);
    }

    public GUIStyle GetStyle()
    {
        GUIStyle style = new GUIStyle();
        style.font = GUIText.font;
        style.fontSize = GUIText.fontSize;
        style.fontStyle = GUIText.fontStyle;

        return style;
    }

    private IEnumerator OnPostRender()
    {
        yield return new WaitForEndOfFrame();
        camera.enabled = false;

        if (OnFinishedRenderingTexture != null)
        {
            OnFinishedRenderingTexture();
            // Cleared so the callback runs only for the first render after it is set.
            OnFinishedRenderingTexture = null;
        }
    }
}
