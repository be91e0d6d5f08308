/*
 * Builds a linked pair over an observable read-only list: a choice value whose available items are
 * that list, and a choice property that takes the value as its source.
 */
using System;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Tool
{
	internal static class SelectorUtils
	{
		#region Utils

		public static Tuple<ChoiceValue<T>, ChoiceProperty<T>> CreateSelector<T>(IObservableReadOnlyList<T> sourceList)
		{
			if (sourceList == null)
			{
				throw new ArgumentNullException(nameof(sourceList));
			}

			if (sourceList.Count == 0)
			{
				throw new ArgumentException("Can't create a selector from an empty list.");
			}

			// The first list item becomes the initial selection, which is why the empty-list check
			// above must run first.
			var choiceValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<T>()
				.SetAvailableItemsExternalReadOnly(sourceList).SetValue(sourceList[0]).BuildResult();

			var choiceProperty = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<T>()
				.SetSourceValue(choiceValue).BuildResult();

			return Tuple.Create(choiceValue, choiceProperty);
		}

		#endregion
	}
}
