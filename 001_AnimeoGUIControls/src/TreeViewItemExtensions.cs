/*
 * Yields the generated item containers below an ItemsControl in depth-first pre-order, lazily as
 * the caller enumerates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
	///<summary> Exstension for trees descendants
	///</summary>
    public static class TreeViewItemExtensions
    {
        public static IEnumerable<ItemsControl> Descendants(this ItemsControl item)
        {
            foreach (var subItem in item.Items)
            {
                // ContainerFromItem returns null for items whose containers have not been
                // generated, for example under collapsed nodes; such items and everything beneath
                // them are skipped.
                var container = item.ItemContainerGenerator.ContainerFromItem(subItem) as ItemsControl;
                if (container != null)
				{
					yield return container;
					// Recursing into each container yields its whole subtree before the next
					// sibling.
					foreach (var descendant in Descendants(container))
					{
						yield return descendant;
					}
                }
            }
        }
    }
}
