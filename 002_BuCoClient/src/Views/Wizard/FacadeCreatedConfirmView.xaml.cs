/*
 * Shows the closing confirmation after a facade has been created or edited, with wording chosen
 * from two flags. FacadeName and IsEditFacade together produce ActionText. IsSkipMotors drives a
 * pair of opposite visibilities, so exactly one of two motor-related texts is shown. Each setter
 * raises notifications for itself and for every derived property it feeds, which is how the bound
 * XAML learns to refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard
{
	public partial class FacadeCreatedConfirmView : UserControl, IFacadeCreatedConfirmView, INotifyPropertyChanged
	{
	    public FacadeCreatedConfirmView()
	    {
	        InitializeComponent();
            // Makes this control the binding source for everything under LayoutRoot.
            LayoutRoot.DataContext = this;
	    }

		private string facadeName;
		private bool isEditFacade, isSkipMotors;

        public string ActionText
        {
            get
            {
                // Example: FacadeName "North" with IsEditFacade false gives "The facade North has
                // been created and added to the configuration!"; a null name leaves an empty gap
                // where the name goes.
                return isEditFacade
                           ? string.Format("The facade {0} has been edited and saved to the configuration!", FacadeName)
                           : string.Format("The facade {0} has been created and added to the configuration!", FacadeName);
            }
        }

        public Visibility WithMotorsTextVisible
        {
			// isSkipMotors starts false, so this text is visible until IsSkipMotors is set.
			get { return (IsSkipMotors ? Visibility.Collapsed : Visibility.Visible); }
        }

        public Visibility WithoutMotorsTextVisible
        {
			get { return (IsSkipMotors ? Visibility.Visible : Visibility.Collapsed); }
        }

        #region IView interface

	    public bool Visible
	    {
	        get { return Visibility == Visibility.Visible; }
	        set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
	    }

	    public void Dispatch(Action act)
	    {
	        if (Dispatcher.CheckAccess()) act();
	        else Dispatcher.Invoke(act);
	    }

	    #endregion

		#region INotifyPropertyChanged interface

	    public event PropertyChangedEventHandler PropertyChanged;
	    private void Changed(string property)
	    {
	        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
	    }

		#endregion

	    public string Header
	    {
	        get { return "Facade done!"; }
	    }


        public string FacadeName 
		{
			get
			{
				return this.facadeName;
			}
			set
			{
				this.facadeName = value;
				Changed("FacadeName");
                // ActionText embeds the name, so it has to be re-read as well.
                Changed("ActionText");
			}
		}

		public bool IsEditFacade
		{
			get
			{
				return this.isEditFacade;
			}
			set
			{
				this.isEditFacade = value;
				Changed("IsEditFacade");
                // ActionText switches between the edited and created wording on this flag.
                Changed("ActionText");
			}
		}

		public bool IsSkipMotors 
		{
			get
			{
				return this.isSkipMotors;
			}
			set
			{
				this.isSkipMotors = value;
				Changed("IsSkipMotors");
                // Both visibilities flip together, so both must be announced or the two texts
                // could show at once.
                Changed("WithMotorsTextVisible");
                Changed("WithoutMotorsTextVisible");
			}
		}
	}
}
