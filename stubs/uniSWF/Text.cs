// Stand-in for the uniSWF plug-in (pumpkin.text): a text field holds its text and colour; nothing is drawn.
using pumpkin.display;

namespace pumpkin.text
{
	public class TextFormat
	{
		public UnityEngine.Color color = UnityEngine.Color.white;
	}

	public class TextField : DisplayObject
	{
		public string text = "";
		public TextFormat textFormat = new TextFormat();
	}
}
