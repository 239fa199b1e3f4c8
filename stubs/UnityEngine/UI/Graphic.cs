// Stand-in for UnityEngine.UI Graphic, Text and Image (Unity UI, not rebuilt): they keep what is set on them; nothing is drawn.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}
}
