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
	}
}
