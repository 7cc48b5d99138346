// Stand-in for Unity UI (UnityEngine.UI): plain components that hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class InputField : MonoBehaviour
	{
		public string text;
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text;
			public OptionData(string _text) { text = _text; }
		}

		public List<OptionData> options = new List<OptionData>();
		/// <summary>
		/// A plain field. Unlike Unity, setting it neither clamps to the options nor raises
		/// onValueChanged.
		/// </summary>
		public int value;

		public void AddOptions(List<OptionData> _options)
		{
			options.AddRange(_options);
		}
	}
}
