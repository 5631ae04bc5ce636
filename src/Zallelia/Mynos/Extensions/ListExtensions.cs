/*
 * Extension methods that move one list element a single place toward the front or back by removing
 * it and inserting it again. The element is chosen by index or as the first equal element that
 * IndexOf finds. A further method checks two lists of value types for equal elements in the same
 * order.
 */
using System;
using System.Collections.Generic;

namespace Zallelia.Mynos.Extensions {
	public static class ListExtensions {
		
		public static void SwitchWithPredecessor<T>(this List<T> list, int index) {

			// Reading list[index] before the guard makes an index outside the list throw
			// ArgumentOutOfRangeException. Index 0 (or the last index, in the successor version)
			// leaves the list unchanged.
			var element = list[index];

			if (index > 0) {
				list.RemoveAt(index);
				list.Insert(index - 1, element);
			}
		}

		public static void SwitchWithSuccessor<T>(this List<T> list, int index) {

			var element = list[index];

			if (index > -1 && index < list.Count - 1) {
				list.RemoveAt(index);
				list.Insert(index + 1, element);
			}
		}

		public static void SwitchWithPredecessor<T>(this List<T> list, T element) {

			// With duplicates only the first match moves; an absent element gives -1 and nothing
			// changes.
			var index = list.IndexOf(element);

			if (index > 0) {
				list.RemoveAt(index);
				list.Insert(index - 1, element);
			}
		}

		public static void SwitchWithSuccessor<T>(this List<T> list, T element) {

			var index = list.IndexOf(element);

			if (index > -1 && index < list.Count - 1) {
				list.RemoveAt(index);
				list.Insert(index + 1, element);
			}
		}

		/// <summary>
		/// Two null lists count as uniform; one null list or different counts give false. Order
		/// matters, so [1, 2] and [2, 1] differ.
		/// </summary>
		public static bool Uniform<T>(this List<T> thisList, List<T> list) where T : struct {
			if (thisList == null && list == null) return true;

			if (thisList != null && list != null && thisList.Count == list.Count) {
				for (int i = 0; i < thisList.Count; i++) {
					if (!thisList[i].Equals(list[i])) return false;
				}
				return true;
			}

			return false;
		}
	}
}
