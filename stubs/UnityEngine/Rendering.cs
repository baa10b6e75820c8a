// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. Cameras, lights, renderers, meshes, materials, textures and fonts keep the
// state the code gives them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }
	public enum LightShadows { None = 0 }
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureFormat { ARGB32 = 5 }

	public sealed class Camera : Behaviour
	{
		public int cullingMask = -1;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public float near = 0.3f;
		public float far = 1000f;
		bool customView;
		Matrix4x4 view;

		// The viewport's size in pixels, out of the screen size that the host sets.
		public float pixelWidth { get { return rect.width * EngineHost.ScreenWidth; } }
		public float pixelHeight { get { return rect.height * EngineHost.ScreenHeight; } }

		// World to camera space (looking down -z); follows the transform until the code sets it.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (customView) return view;
				Matrix4x4 flip = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(1f, 1f, -1f));
				return Matrix4x4.Mul(flip, Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, 1f)).Inverse());
			}
			set { view = value; customView = true; }
		}

		// x, y: 0..1 across the viewport; z: the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint(position);
			float hx, hy;
			HalfExtent(-v.z, out hx, out hy);
			return new Vector3(v.x / hx * 0.5f + 0.5f, v.y / hy * 0.5f + 0.5f, -v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hx, hy;
			HalfExtent(position.z, out hx, out hy);
			Vector3 c = new Vector3((position.x * 2f - 1f) * hx, (position.y * 2f - 1f) * hy, -position.z);
			return worldToCameraMatrix.Inverse().MultiplyPoint(c);
		}

		// Half the width and height of the view at the given distance.
		void HalfExtent(float dist, out float hx, out float hy)
		{
			float aspect = pixelHeight != 0f ? pixelWidth / pixelHeight : 1f;
			hy = orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			hx = hy * aspect;
		}
	}

	public sealed class Light : Behaviour
	{
		public LightShadows shadows = LightShadows.None;
		public float intensity = 1f;
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material[] materials
		{
			get { return mats; }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		internal override Component Clone()
		{
			Renderer r = (Renderer)base.Clone();
			r.mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m));
			return r;
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		readonly List<int[]> subMeshes = new List<int[]> { new int[0] };

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set
			{
				while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1);
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			for (int i = 0; i < subMeshes.Count; i++) subMeshes[i] = new int[0];
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= subMeshes.Count)
				throw new ArgumentOutOfRangeException("submesh", "Failed setting triangles. Submesh index is out of bounds.");
			subMeshes[submesh] = (int[])triangles.Clone();
		}
	}

	// The shader source given to the constructor is kept and not compiled.
	public sealed class Material : Object
	{
		readonly string shaderSource;
		public Texture mainTexture;
		public Color color = new Color(1f, 1f, 1f, 1f);
		public int renderQueue = 2000;

		public Material(string contents) { shaderSource = contents; }

		public Material(Material source)
		{
			shaderSource = source.shaderSource;
			mainTexture = source.mainTexture;
			color = source.color;
			renderQueue = source.renderQueue;
			name = source.name;
		}
	}

	public class Texture : Object
	{
		internal int w, h;
		public FilterMode filterMode = FilterMode.Bilinear;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// Keeps its size; holds no pixels (nothing is drawn, so there are none to read).
	public sealed class Texture2D : Texture
	{
		Rect readArea;
		bool applied;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
		}

		// Takes the size of a PNG or JPEG image; false (size unchanged) for anything else.
		public bool LoadImage(byte[] data)
		{
			int iw, ih;
			if (!ImageSize(data, out iw, out ih)) return false;
			w = iw;
			h = ih;
			applied = true;
			return true;
		}

		// Notes the screen area read; Apply marks it taken in.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			readArea = new Rect(destX, destY, source.width, source.height);
			applied = false;
		}

		public void Apply() { applied = true; }

		internal static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null) return false;
			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'
				&& d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R') {
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return width > 0 && height > 0;
			}
			// JPEG: walk the segments to a start-of-frame marker.
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8) {
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF) {
					int m = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	// Unity 4's glyph record: uv in the font texture, vert the box to draw (height negative: it
	// runs down from the baseline's top), width the advance.
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// A placeholder font: every glyph is a plain box 32 pixels high, 16 wide for half-width
	// characters and 32 for the rest, laid out in cells of a 1024x1024 texture. A dynamic font
	// (.ttf/.otf) knows a character once RequestCharactersInTexture has asked for it; a font
	// asset (.fontsettings) knows every character.
	public sealed class Font : Object
	{
		const int Cell = 32, Side = 1024;
		readonly bool dynamic;
		readonly Dictionary<char, int> cells = new Dictionary<char, int>();
		public Material material;

		internal Font(string name, bool dynamic)
		{
			this.name = name;
			this.dynamic = dynamic;
			material = new Material("");
			material.name = "Font Material";
			material.mainTexture = new Texture2D(Side, Side, TextureFormat.ARGB32, false);
			material.mainTexture.name = "Font Texture";
		}

		public void RequestCharactersInTexture(string characters)
		{
			foreach (char c in characters)
				if (!cells.ContainsKey(c)) cells.Add(c, cells.Count % ((Side / Cell) * (Side / Cell)));
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			if (!cells.ContainsKey(ch)) {
				if (dynamic) return false;
				RequestCharactersInTexture(ch.ToString());
			}
			int cell = cells[ch], per = Side / Cell;
			float wide = (ch < 0x7F || (ch >= 0xFF61 && ch <= 0xFF9F)) ? Cell / 2 : Cell;
			info.index = ch;
			info.width = wide;
			info.vert = new Rect(0f, 0f, wide, -Cell);
			info.uv = new Rect((cell % per) * Cell / (float)Side, 1f - (cell / per + 1) * Cell / (float)Side,
				wide / Side, Cell / (float)Side);
			info.flipped = false;
			return true;
		}
	}
}
