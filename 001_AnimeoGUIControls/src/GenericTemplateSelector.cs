using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Provides functionality to select DataTemplate for given object using predicate
	/// </summary>
	public class GenericTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Contains predicates and corresponding DataTemplates in an ordered list
		/// </summary>
		public List <KeyValuePair <DataTemplate, Predicate <object>>> Templates { get; set; }

		public GenericTemplateSelector()
		{
		}

		public GenericTemplateSelector(List<KeyValuePair<DataTemplate, Predicate<object>>> templates)
		{
			this.Templates = templates;
		}

		/// <summary>
		/// Selects DataTemplate for the given object
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (Templates != null)
			{
				// The first matching predicate wins, so more specific predicates must come earlier
				// in the list.
				foreach (var dataTemplate in Templates)
				{
					if (dataTemplate.Value(item))
						return dataTemplate.Key;
				}
			}
			// A null list or no match yields the base result, which is no template.
			return base.SelectTemplate(item, container);
		}
	}
}
