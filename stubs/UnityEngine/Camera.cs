// Stands in for the engine's API: Camera, a plain orthographic mapping between world and screen.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		float m_OrthographicSize = 5f;

		public TransparencySortMode transparencySortMode { get; set; }

		public float aspect => (float)Screen.width / Screen.height;

		// The first enabled camera in the scene tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = position - transform.position;
			return new Vector3(
				(local.x / (m_OrthographicSize * aspect) + 1f) * 0.5f * Screen.width,
				(local.y / m_OrthographicSize + 1f) * 0.5f * Screen.height,
				local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + new Vector3(
				(position.x / Screen.width * 2f - 1f) * m_OrthographicSize * aspect,
				(position.y / Screen.height * 2f - 1f) * m_OrthographicSize,
				position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(position), transform.forward);
		}
	}
}
