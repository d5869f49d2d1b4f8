/*
 * Adds four Button references and a stats GameObject to the fields inherited from RankedDetails;
 * it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class RankedClanDetails : RankedDetails
    {
        public Button Promote;
        public Button Demote;
        public Button Kick;

        public Button AddFriend;
        
        public GameObject StatsContainer;
    }
}
