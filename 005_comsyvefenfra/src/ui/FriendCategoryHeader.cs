using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
  /// <summary>
  /// Holds scene references and no behaviour, so expanding and filling are driven from outside this
  /// class.
  /// </summary>
  public class FriendCategoryHeader : MonoBehaviour
  {		
		public Image IconExpand;

		public Text TextNumber;
		
		public Transform ElementList;
		
		//Additional entries to fill in, when user expands
		public List<Action> ToFill = new List<Action>();
  }
}
