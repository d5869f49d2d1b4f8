namespace com.syvefen.fra.ui
{
	using UnityEngine;
	using UnityEngine.UI;

	public class PreGameCountdown : MonoBehaviour 
	{
		public Text Title;
		public Text Countdown;

		public string TitleText = "Race Starts In";

		// Use this for initialization
		public void Awake () 
		{
			Title.text = TitleText;
		}
	
		// Use this for initialization
		public void Start ()
		{
		
		}
	
		// Update is called once per frame
		public void Update ()
		{
		
		}

		public void SetTime(float time)
		{
			// Formats with no decimals, so 2.6 shows as "3".
			Countdown.text = string.Format("{0:0}", time);
		}
	}
}
