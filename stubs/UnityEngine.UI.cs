// Stand-in for Unity's UI (UnityEngine.UI): the texts, slider and buttons of a canvas, with only the
// members that src/ and the start use. Nothing is drawn; the start prints what is visible.
namespace UnityEngine.UI {

	public class Text : Component {
		public string text = "";
		public Color color;
	}

	public class Slider : Component {
		public float value;
	}

	/// <summary>The start clicks a visible button by its object's name.</summary>
	public class Button : Component {
		public System.Action onClick;
	}
}
