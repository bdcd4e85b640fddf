// Stand-in for the Unity engine (UnityEngine): renderers. They keep their materials and switch and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		// Arrays are replaced, never changed in place, so a copy made by Instantiate does not share them.
		Material[] _Materials;
		bool _Instanced;

		public bool enabled { get; set; } = true;

		/// <summary>A copy of the material list; a renderer starts with one blank material, as a placed one has.</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])Shared.Clone(); }
			set { _Materials = (Material[])value.Clone(); _Instanced = false; }
		}

		public Material sharedMaterial
		{
			get { return Shared.Length > 0 ? Shared[0] : null; }
			set { Material[] mats = sharedMaterials; if (mats.Length == 0) mats = new Material[1]; mats[0] = value; _Materials = mats; _Instanced = false; }
		}

		/// <summary>Like Unity, the first use swaps the shared materials for copies owned by this renderer.</summary>
		public Material[] materials
		{
			get { Instance(); return (Material[])_Materials.Clone(); }
			set { sharedMaterials = value; _Instanced = true; }
		}

		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; _Instanced = true; }
		}

		Material[] Shared => _Materials ?? (_Materials = new[] { new Material() });

		void Instance()
		{
			if (_Instanced) return;
			Material[] mats = sharedMaterials;
			for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]);
			_Materials = mats;
			_Instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		/// <summary>Seconds a trail point lives.</summary>
		public float time { get; set; } = 5;
	}
}
