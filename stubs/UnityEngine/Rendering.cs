// Stand-in for Unity's rendering components (UnityEngine): Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh,
// Material, LineRenderer, TrailRenderer, TextMesh, Camera. Written from the game's calls; nothing is drawn, the
// state is kept so that it can be read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color> ();

		internal Material () { name = "Default-Material"; }

		public Material (Material source) {
			name = source.name;
			foreach (KeyValuePair<string, Color> c in source.colors) { colors[c.Key] = c.Value; }
		}

		public Color color { get { return GetColor ("_Color"); } set { SetColor ("_Color", value); } }

		public void SetColor (string propertyName, Color value) { colors[propertyName] = value; }

		public Color GetColor (string propertyName) {
			Color c;
			return colors.TryGetValue (propertyName, out c) ? c : Color.white;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		[NonSerialized] bool ownsMaterial;

		/// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
		public Material material {
			get {
				if (!ownsMaterial) {
					shared = shared == null ? new Material () : new Material (shared);
					ownsMaterial = true;
				}
				return shared;
			}
			set { shared = value; ownsMaterial = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		Color[] colorArray = new Color[0];

		public Color[] colors {
			get { return (Color[])colorArray.Clone (); }
			set { colorArray = value == null ? new Color[0] : (Color[])value.Clone (); }
		}
	}

	public class MeshFilter : Component
	{
		Mesh sharedMesh;
		[NonSerialized] bool ownsMesh;

		/// <summary>As in Unity, the first read gives this filter its own copy of the shared mesh.</summary>
		public Mesh mesh {
			get {
				if (!ownsMesh) {
					Mesh copy = new Mesh ();
					if (sharedMesh != null) { copy.name = sharedMesh.name; copy.colors = sharedMesh.colors; }
					sharedMesh = copy;
					ownsMesh = true;
				}
				return sharedMesh;
			}
		}
	}

	// Nothing is drawn: the line keeps its points (a point set outside their count is an error, as in Unity).
	public class LineRenderer : Renderer
	{
		List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

		public Vector3 GetPosition (int index) { return positions[index]; }

		public void SetVertexCount (int count) {
			while (positions.Count > count) { positions.RemoveAt (positions.Count - 1); }
			while (positions.Count < count) { positions.Add (Vector3.zero); }
		}

		public void SetPosition (int index, Vector3 position) {
			if (index >= 0 && index < positions.Count) { positions[index] = position; }
			else { Debug.LogError ("LineRenderer.SetPosition index out of bounds!"); }
		}
		public void SetColors (Color start, Color end) { }
		public void SetWidth (float start, float end) { }
	}

	public class TrailRenderer : Renderer
	{
		public float endWidth;

		// Nothing is drawn, so there are no trail points to drop.
		public void Clear () { }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
		public int fontSize;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color (0.192f, 0.302f, 0.475f, 0f);

		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main {
			get {
				all.RemoveAll (c => !c);
				Camera[] cameras = all.Where (c => !c.gameObject.isAsset && c.isActiveAndEnabled).ToArray ();
				return cameras.FirstOrDefault (c => c.CompareTag ("MainCamera")) ?? cameras.FirstOrDefault ();
			}
		}

		static readonly List<Camera> all = new List<Camera> ();

		public Camera () { all.Add (this); }
	}
}
