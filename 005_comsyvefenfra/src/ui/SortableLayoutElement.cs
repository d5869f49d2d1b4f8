/*
 * Defines a sort order for layout entries that mixes category headers with items.
 */
using UnityEngine;
using System;

namespace com.syvefen.fra.ui {
    public class SortableLayoutElement : MonoBehaviour, IComparable<SortableLayoutElement> {
        public bool Header;
        public int Category;
        public string ElementText;

        /// <summary>
        /// Sorts in descending Category order. Within one category, non-header items come before
        /// the header and run in descending ElementText order. So items "a" and "b" in category 2
        /// with their header sort as "b", "a", header, all ahead of anything in category 1.
        /// </summary>
        public int CompareTo(SortableLayoutElement other) {
            if(other.Header && !Header) {
                if(Category < other.Category) {
                    return 1;
                } else {
                    return -1;
                }
            } else if(Header && !other.Header) {
                if(other.Category < Category) {
                    return -1;
                } else {
                    return 1;
                }
            } else if(Header && other.Header) {
                return other.Category.CompareTo(Category);
            } else if(Category == other.Category) {
                return other.ElementText.CompareTo(ElementText);
            } else {
                return other.Category.CompareTo(Category);
            }
        }
    } 
}
