/*
 * A dialog window that holds an Exception in a dependency property, so its markup can bind to it;
 * the value defaults to null.
 */
using System;
using System.Windows;

namespace BuCoClient.Views
{
	public partial class ExceptionDlg : WindowBase
	{
		public static readonly DependencyProperty ExceptionProperty = DependencyProperty.Register("Exception", typeof (Exception), typeof (ExceptionDlg), new UIPropertyMetadata(null));

		public ExceptionDlg()
		{
			InitializeComponent();
		}

		public Exception Exception
		{
			get { return (Exception) GetValue(ExceptionProperty); }
			set { SetValue(ExceptionProperty, value); }
		}
	}
}
