/*
 * A WPF wizard view that takes its header text from a text catalog in application resources, opens
 * a help topic on request, toggles its visibility and runs callers' actions on its UI thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;

namespace BuCoClient.Views.Wizard {
    public partial class CreateFacadeInfoView : UserControl, ICreateFacadeInfoView {

		private TextCatalog Catalog;

		public CreateFacadeInfoView() {
			// Set before InitializeComponent so Header works while the XAML loads; a missing
			// resource leaves Catalog null.
			Catalog = (TextCatalog)Application.Current.Resources[ "CreateFacadeInfoCatalog" ];
			InitializeComponent();
		}


		private void HelpButton_Click( object sender, RoutedEventArgs e ) {
			App.Help.ShowTopic( HelpTopic.CreateFacadesInfo );
		}

		/// <summary>
		/// Gets/sets view visiblity
		/// </summary>
		public bool Visible {
			get { return ( Visibility == Visibility.Visible ); }
			set {
				if ( value ) {
					Visibility = Visibility.Visible;
				} else {
					// Collapsed frees the layout space, and the getter reports false for Hidden
					// too.
					Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Invokes <see cref="Dispatcher"/> for calling from model(s)
		/// </summary>
		public void Dispatch( Action act ) {
			if ( Dispatcher.CheckAccess() ) {
				act.Invoke();
			} else {
				// Blocks the calling thread until the UI thread has run the action.
				Dispatcher.Invoke( act );
			}
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		private void Changed( string property ) {
			// The local copy keeps a handler removed after the null check from causing a null
			// call.
			var handle = PropertyChanged;
			if ( handle != null ) {
				handle( this, new PropertyChangedEventArgs( property ) );
			}
		}
		#endregion

		public string Header {
			get { return Catalog[ "Header" ].Text; }
		}
	}
}
