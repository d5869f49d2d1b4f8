using UnityEngine;

namespace com.syvefen.fra.utils
{
	//This script is meant to prevent bad usernames and player names.
	//Put this on the object with the inputField.
	//To prevent fancy characters, set the
	//input fields character validation to all.
	public partial class InputChecker : MonoBehaviour
	{
		public UnityEngine.UI.InputField Input;
		public bool RemoveWhitespace;
		public bool AllowHashTag;

		public void OnValueChanged(string s)
		{
			// The third argument is false while typing and true on end edit, so the stricter final
			// check runs only once editing finishes.
			Input.text = CheckInputString(Input.text, RemoveWhitespace, false, AllowHashTag, Input.textComponent);
		}

		public void OnEndEdit()
		{
			Input.text = CheckInputString(Input.text, RemoveWhitespace, true, AllowHashTag, Input.textComponent);
		}

		/// <summary>
		/// Keeps letters and digits, spaces unless removeWhitespace (any whitespace becomes a space),
		/// and the first '#' when allowHashTag (the name#code form); everything else is dropped. The
		/// final check also trims the ends; textComponent is the field's text, which keeps its own font.
		/// For example "  Bob!#12#3 " gives "Bob#123" with whitespace removed and a hashtag allowed.
		/// </summary>
		public static string CheckInputString(string input, bool removeWhitespace, bool final, bool allowHashTag, UnityEngine.UI.Text textComponent)
		{
			if (string.IsNullOrEmpty(input))
			{
				return string.Empty;
			}
			var checkedInput = new System.Text.StringBuilder(input.Length);
			bool hashTagSeen = false;
			foreach (char c in input)
			{
				if (char.IsWhiteSpace(c))
				{
					if (!removeWhitespace)
					{
						checkedInput.Append(' ');
					}
				}
				else if (c == '#')
				{
					if (allowHashTag && !hashTagSeen)
					{
						hashTagSeen = true;
						checkedInput.Append(c);
					}
				}
				else if (char.IsLetterOrDigit(c))
				{
					checkedInput.Append(c);
				}
			}
			return final ? checkedInput.ToString().Trim() : checkedInput.ToString();
		}
	}
}
