/*
 * A flow-document section that fills itself with one block for each item of ItemsSource. A change
 * to ItemsSource or ItemsTemplate rebuilds the blocks through ApplyTemplate. Each item is rendered
 * either by saving the ItemTemplate block to XAML and parsing it back, or by parsing the
 * ItemsTemplate XAML string with the namespace mappings in scope for the section. Every generated
 * block gets the item as its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace AnimeoGUIControls
{
    public class ItemsSection : Section
    {
        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Changing this property alone does not start a rebuild, because its metadata has no
        /// change callback.
        /// </summary>
        public Block ItemTemplate
        {
            get { return (Block)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public string ItemsTemplate
        {
            get { return (string)GetValue(ItemsTemplateProperty); }
            set { SetValue(ItemsTemplateProperty, value); }
        }

        private static void PropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var itemsSection = dependencyObject as ItemsSection;
            if (itemsSection != null)
            {
                itemsSection.ApplyTemplate();
            }
        }

        /// <summary>
        /// Each call appends to whatever Blocks already holds; nothing is removed first. The method
        /// returns true in every case.
        /// </summary>
        private bool ApplyTemplate()
        {
            var enumerable = ItemsSource;
            if (ItemsSource != null)
            {
                foreach (var item in enumerable)
                {
                    // Any exception, such as a parse error or a null item reaching ToString, skips
                    // that item, and the loop goes on with the next one.
                    try
                    {
                        if (ItemTemplate != null)
                        {
                            ItemTemplate.DataContext = item;
                            // Saving to XAML and parsing it back gives an independent copy, since
                            // one Block can have only one parent. The template itself also gets
                            // the item as its DataContext before it is saved.
                            var copy = (Block)XamlReader.Parse(XamlWriter.Save(ItemTemplate));
                            copy.DataContext = item;
                            Blocks.Add(copy);
                        }
                        else
                        {
                            // The xmlns mappings in scope for this section are copied into the
                            // parser context, so prefixes used in the template string resolve.
                            var ns = XmlAttributeProperties.GetXmlnsDictionary(this);
                            var pc = new ParserContext();
                            foreach (string key in (System.Collections.IEnumerable)ns)
                                pc.XmlnsDictionary.Add(key, ns[key]);
                            // When no default namespace is in scope, the standard WPF presentation
                            // and XAML namespaces are added, so unprefixed elements and x:
                            // attributes parse.
                            if (string.IsNullOrEmpty(ns.DefaultNamespace()))
                            {
                                pc.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                                pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                            }
                            var block = XamlReader.Parse(ItemsTemplate, pc) as Block;
                            if (block != null)
                            {
                                block.DataContext = item;
                                Blocks.Add(block);
                            }
                            else
                            {
                                // When the parsed root is not a Block, the item's string form is
                                // shown in a plain paragraph.
                                Blocks.Add(new Paragraph(new Run(item.ToString())));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return true;
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(System.Collections.IEnumerable),
                typeof(ItemsSection),
                new UIPropertyMetadata(PropertyChanged));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(
                "ItemTemplate",
                typeof(Block),
                typeof(ItemsSection),
                new UIPropertyMetadata());

        public static readonly DependencyProperty ItemsTemplateProperty =
            DependencyProperty.Register(
                "ItemsTemplate",
                typeof(string),
                typeof(ItemsSection),
                new UIPropertyMetadata(PropertyChanged));
    }
}
