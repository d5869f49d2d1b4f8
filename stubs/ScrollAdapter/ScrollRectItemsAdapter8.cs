// Stand-in for the scroll view items adapter (namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter): keeps
// one views holder per item. ChangeItemCountTo makes or reuses a holder for every item, calls the client's
// InitOrUpdateItemViewHolder on it, then sizes and stacks its root from the client's GetItemWidth/GetItemHeight.
// Holders past the new count are dropped with their views.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter {
	[Serializable]
	public class BaseParams {
	}

	public abstract class BaseItemViewsHolder {
		public RectTransform root;
		public int itemIndex;

		/// <summary>The base holder has no views of its own beyond root; subclasses look theirs up here.</summary>
		public virtual void CollectViews() {
		}
	}

	public abstract class ScrollRectItemsAdapter8<TParams, TItemViewsHolder> : IDisposable
		where TParams : BaseParams
		where TItemViewsHolder : BaseItemViewsHolder, new() {
		private TParams _params;
		private readonly List<TItemViewsHolder> _holders = new List<TItemViewsHolder>();

		protected abstract float GetItemHeight(int index);
		protected abstract float GetItemWidth(int index);
		protected abstract void InitOrUpdateItemViewHolder(TItemViewsHolder newOrRecycled);

		public void Init(TParams parameters) {
			_params = parameters;
		}

		public void ChangeItemCountTo(int count) {
			if (_params == null) throw new InvalidOperationException("ChangeItemCountTo before Init");
			while (_holders.Count > count) Drop(_holders.Count - 1);
			float offset = 0;
			for (int i = 0; i < count; i++) {
				if (i == _holders.Count) _holders.Add(new TItemViewsHolder());
				TItemViewsHolder holder = _holders[i];
				holder.itemIndex = i;
				InitOrUpdateItemViewHolder(holder);
				float height = GetItemHeight(i);
				if (holder.root != null) {
					holder.root.sizeDelta = new Vector2(GetItemWidth(i), height);
					holder.root.anchoredPosition = new Vector2(0, -offset);
				}
				offset += height;
			}
		}

		public void Dispose() {
			while (_holders.Count > 0) Drop(_holders.Count - 1);
		}

		private void Drop(int index) {
			RectTransform root = _holders[index].root;
			_holders.RemoveAt(index);
			if (root != null) UnityEngine.Object.Destroy(root.gameObject);
		}
	}
}
