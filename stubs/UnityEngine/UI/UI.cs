// Engine stand-in: the UI components the scripts use. They draw nothing; they hold their values.
namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text = "";
	}

	public class Image : MonoBehaviour {
		public Sprite sprite;
	}

	public class Slider : MonoBehaviour {
		public float value;
	}
}
