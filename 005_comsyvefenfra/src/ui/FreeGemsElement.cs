/*
 * A clickable offer row for earning currency. On the first click it marks itself complete, sends
 * one claim request carrying its Id to the social server, and then opens Link. Every click opens
 * Link, whether or not a claim was sent.
 */
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class FreeGemsElement : MonoBehaviour
    {
        public int Id { get; set; }
        public string Link { get; set; }
        public Text Title;
        public Text Text;
        public Image Currency;
        public Text Reward;
        public GameObject Checkmark;

        private bool _complete;
        public bool Complete
        {
            get { return _complete; }
            // The visuals are updated before the field is stored; a plain field write would leave
            // the checkmark and reward display stale.
            set { SetComplete(value); _complete = value; }
        }
        private bool _sentRequest = false;

        private void SetComplete(bool complete)
        {
            Button b = this.gameObject.GetComponent<Button>();
            // The reward and checkmark only change when the object also has a Button component.
            if (b)
            {
                Currency.enabled = !complete;
                Reward.enabled = !complete;
                Checkmark.SetActive(complete);
            }
        }

        public void OnClick()
        {
            if (!Complete && !_sentRequest)
            {
                Complete = true;
                _sentRequest = true;
                SocialServer.Instance.SendRequest(new ClaimEarnCurrencyRequest(Id));
            }

            // Outside the guard, so repeat clicks still open the link.
            Application.OpenURL(Link);
        }
    }
}
