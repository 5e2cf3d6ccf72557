// Stand-in for the Unity engine's rendering types. Nothing is drawn: renderers hold enabled and a material, and a
// camera maps world and screen orthographically.
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		/// <summary>Half the view's height in world units.</summary>
		public float orthographicSize = 1;

		public static Camera mainCamera
		{
			get { return Engine.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
		}

		float PixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(v.x * PixelsPerUnit + Screen.width / 2f, v.y * PixelsPerUnit + Screen.height / 2f, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var v = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
			return transform.position + transform.rotation * v;
		}

		internal bool Sees(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
		}
	}
}
