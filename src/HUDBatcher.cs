/*
 * Draws the HUD as one mesh: textures registered with AddTexture are packed into one atlas by
 * Pack, each DrawTexture or DrawText call appends a coloured quad to shared vertex arrays, and
 * Update uploads those arrays and starts the next batch. Calls must come in that order; until Pack
 * succeeds every draw is dropped, and a quad is shown only for the frame it was issued in. Two
 * dynamic meshes alternate, so the MeshFilter shows the one filled last frame while the other is
 * rewritten.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDBatcher : MonoBehaviour 
{		
	private int _MeshIndex = 0;
	private Mesh[] _Meshes = new Mesh[2];
	private Mesh _Mesh
	{
		get
		{
			return _Meshes[_MeshIndex];
		}
	}
	
	private Vector3[] _Vertices;
	private int[] _Triangles;
	private Vector2[] _UVs;
	private Color32[] _Colors;
	
	private MeshRenderer _MeshRenderer;
	
	private Texture2D _PackedTexture;
	[SerializeField]
	private int _TextureAtlasSize = 128;
	
	private List<Texture2D> _TexturesToPack = new List<Texture2D>();
	/// <summary>
	/// Maps a texture to its position in the pack list, which is also its index into the packed UV
	/// rectangles.
	/// </summary>
	private Dictionary<Texture2D, int> _TextureIndexLookup = new Dictionary<Texture2D, int>();
	
	private Rect[] _PackedTextureUVs = null;
	
	private int _BatchedQuads = 0;

	/// <summary>
	/// Starting capacities, 25 quads of vertices; both double when a quad would reach the limit.
	/// </summary>
	private int _MaxVertexCount = 100;
	private int _MaxTriangleCount = 201;

	private static HUDBatcher _Instance = null;
	public static HUDBatcher Instance
	{
		get
		{
			return _Instance;
		}
	}
	
	public HUDBatcher()
	{
		
	}
	
	void Awake()
	{
		// The first instance becomes the singleton; later instances skip setup but still run the
		// aspect scaling below.
		if(_Instance == null)
		{
			transform.position = Vector3.zero;
			_Instance = this;
			_Meshes[0] = new Mesh();
			_Meshes[0].MarkDynamic();
			
			_Meshes[1] = new Mesh();
			_Meshes[1].MarkDynamic();
			
			_PackedTexture = new Texture2D(_TextureAtlasSize, _TextureAtlasSize);

			_MeshRenderer = GetComponent<MeshRenderer>();
			_MeshRenderer.sharedMaterial.mainTexture = _PackedTexture;			

			GetComponent<MeshFilter>().mesh = _Mesh;
			
			_Vertices = new Vector3[_MaxVertexCount];
			_UVs = new Vector2[_MaxVertexCount];
			_Colors = new Color32[_MaxVertexCount];
			_Triangles = new int[_MaxTriangleCount];

			_Meshes[0].Clear();
			_Meshes[0].vertices = _Vertices;
			_Meshes[0].triangles = _Triangles;				
			_Meshes[1].Clear();
			_Meshes[1].vertices = _Vertices;
			_Meshes[1].triangles = _Triangles;	
			
			// need to be bigger than UITexture so it doesn't get clipped by nguighudcamera
			_Meshes[0].bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(640, 960, 100));
			_Meshes[1].bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(640, 960, 100));
		}
		
		// Stretches x by the screen aspect over the 2:3 design aspect; a 9:16 screen gives 0.5625
		// / 0.667, about 0.84.
		float screenAspect = (float) Screen.width/ (float) Screen.height;
		float myAspect = 640f/960f;
		
		Vector3 tempScale = transform.localScale;
		tempScale.x *= screenAspect/myAspect;
		transform.localScale = tempScale;
	}

	public int AddTexture(Texture2D inTexture)
	{
		_TexturesToPack.Add(inTexture);
		// Dictionary.Add throws on a texture registered twice, so each texture may be added only
		// once.
		_TextureIndexLookup.Add(inTexture, _TexturesToPack.Count - 1);

		return _TexturesToPack.Count - 1;
	}

	public void Pack()
	{
		foreach(Texture2D texture in _TexturesToPack)
		{
			if(texture.mipmapCount > 1)
			{
				Debug.LogError(texture.name + " has mips!!");
			}
		}
		
		// Padding 1 and maximum size _TextureAtlasSize; the returned rectangles follow the order
		// of _TexturesToPack.
		_PackedTextureUVs = _PackedTexture.PackTextures(_TexturesToPack.ToArray(), 1, _TextureAtlasSize);
		
		if(_PackedTextureUVs == null)
		{
			Debug.LogError("PACKING FAILED");
		}
	}
	
	public void DrawTexture(Texture2D inTexture, Rect inRect)
	{
		DrawTexture(inTexture, inRect, Color.white);
	}
	
	public void DrawTexture(Texture2D inTexture, Rect inRect, Color inColor)
	{
		int textureIndex;
		// Textures never registered are skipped without error.
		if(_TextureIndexLookup.TryGetValue(inTexture, out textureIndex))
		{
			DrawTexture(textureIndex, inRect, inColor);
		}
	}
	
	public void DrawTexture(Texture2D inTexture, Rect inRect, Color inColor, Rect inUVs)
	{
		int textureIndex;
		if(_TextureIndexLookup.TryGetValue(inTexture, out textureIndex))
		{
			DrawTexture(textureIndex, inRect, inColor, inUVs);
		}
	}
	
	public void DrawTexture(int inTextureIndex, Rect inRect, Color inColor)
	{
		if(_PackedTextureUVs != null)
		{
			Rect uvs = _PackedTextureUVs[inTextureIndex];	
			BatchQuad(inRect, inColor, uvs);
		}
	}
	
	public void DrawTexture(int inTextureIndex, Rect inRect, Color inColor, Rect inUVs)
	{
		if(_PackedTextureUVs != null)
		{
			Rect uvs = inUVs;
			Rect invertedUVs = _PackedTextureUVs[inTextureIndex];

			// Maps a sub-rectangle in the texture's own 0..1 space into its atlas rectangle; atlas
			// rect (0.5, 0.25, 0.25, 0.25) with inUVs (0.5, 0, 0.5, 1) yields (0.625, 0.25, 0.125,
			// 0.25).
			uvs.width *= invertedUVs.width;
			uvs.height *= invertedUVs.height;

			uvs.x *= invertedUVs.width;
			uvs.y *= invertedUVs.height;
			uvs.x += invertedUVs.x;
			uvs.y += invertedUVs.y;

			BatchQuad(inRect, inColor, uvs);
		}
	}
	
	public void DrawTexture(int inTextureIndex, Rect inRect)
	{
		DrawTexture(inTextureIndex, inRect, Color.white);
	}
	
	/// <summary>
	/// Right-aligns text to inRect.xMax on a baseline at inRect.yMax by walking characters from
	/// last to first, adding each advance width and placing the glyph at xMax minus the running
	/// width. Glyph rects are flipped because the font measures y upward while the HUD measures it
	/// downward. Characters missing from the font are skipped without advancing, and the font
	/// texture must have been registered.
	/// </summary>
	public void DrawText(Font inFont, string inText, Rect inRect, Color inColor)
	{
		CharacterInfo charInfo;
		float textWidth = 0;
		
		for(int i = inText.Length - 1; i >= 0; i--)
		{
			if(inFont.GetCharacterInfo(inText[i], out charInfo))
			{
				textWidth += charInfo.width;

				Rect vert = charInfo.vert;
				vert.height = -vert.height;
				vert.y = -vert.y;
				vert = UIUtils.GetOffsetRect(vert, new Vector2(inRect.xMax - textWidth, inRect.yMax));
				
				DrawTexture((Texture2D) inFont.material.mainTexture, vert, inColor, charInfo.uv);
			}
		}
	}
	
	private void BatchQuad(Rect inRect, Color32 inColor, Rect inUVs)
	{
		// Each quad uses 4 vertices and 6 triangle indices.
		int vi = _BatchedQuads * 4;
		int ti = _BatchedQuads * 6;

		if(vi + 4 >= _MaxVertexCount)
		{
			_MaxVertexCount *= 2;
			System.Array.Resize(ref _Vertices, _MaxVertexCount);
			System.Array.Resize(ref _UVs, _MaxVertexCount);
			System.Array.Resize(ref _Colors, _MaxVertexCount);
		}

		if(ti + 6 >= _MaxTriangleCount)
		{
			_MaxTriangleCount *= 2;
			System.Array.Resize(ref _Triangles, _MaxTriangleCount);
		}

		// Converts top-left-origin design units to mesh space centred on the canvas with y up (x -
		// 320, 480 - y); rect (0, 0, 32, 32) spans x -320 to -288 and y 448 to 480.
		_Vertices[vi + 2] = new Vector2(inRect.xMax - 320, 480 - inRect.yMin);
		_Vertices[vi + 3] = new Vector2(inRect.xMin - 320, 480 - inRect.yMin);
		_Vertices[vi] = new Vector2(inRect.xMax - 320, 480 - inRect.yMax);
		_Vertices[vi + 1] = new Vector2(inRect.xMin - 320, 480 - inRect.yMax);

		_UVs[vi] = new Vector2(inUVs.xMax, inUVs.yMin);
		_UVs[vi + 1] = new Vector2(inUVs.xMin, inUVs.yMin);
		_UVs[vi + 2] = new Vector2(inUVs.xMax, inUVs.yMax);
		_UVs[vi + 3] = new Vector2(inUVs.xMin, inUVs.yMax);
	
		_Colors[vi] = inColor;
		_Colors[vi + 1] = inColor;
		_Colors[vi + 2] = inColor;
		_Colors[vi + 3] = inColor;

		// The two triangles share the edge between vertices 1 and 2.
		_Triangles[ti++] = vi;
		_Triangles[ti++] = vi + 1;
		_Triangles[ti++] = vi + 2;

		_Triangles[ti++] = vi + 1;
		_Triangles[ti++] = vi + 3;
		_Triangles[ti++] = vi + 2;
		
		_BatchedQuads ++;
	}
	
	void Update()
    {
        SwapMeshes();
        CopyDataToMesh();
	}

	private void SwapMeshes()
	{
		//Swap meshes
		GetComponent<MeshFilter>().mesh = _Mesh;
		// The filter now holds the mesh written last frame, and the flipped index makes
		// CopyDataToMesh write the other one.
		_MeshIndex = (_MeshIndex == 0 ? 1 : 0);
	}

    private void CopyDataToMesh()
    {
        int index = _BatchedQuads * 6;
        
        // Zeroes indices past this frame's quads so quads left from earlier frames collapse into
        // degenerate triangles.
        while(index + 6 < _MaxTriangleCount)
        {
            _Triangles[index++] = 0;
            _Triangles[index++] = 0;
            _Triangles[index++] = 0;
            
            _Triangles[index++] = 0;
            _Triangles[index++] = 0;
            _Triangles[index++] = 0;
        }        

		_Mesh.vertices = _Vertices;
		_Mesh.uv = _UVs;
		_Mesh.colors32 = _Colors;			
		_Mesh.triangles = _Triangles;
        
		// With the count reset, every HUD element must be drawn again next frame.
		_BatchedQuads = 0;
    }
}
