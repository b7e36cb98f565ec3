/*
 * Runs a multi-page wizard dialog over a linked chain of Flow nodes, each holding a page
 * presenter. The constructor hooks the view's four button events. ShowDialog makes the start node
 * both First and Current, shows it, runs the view's dialog, then closes the active page and
 * unhooks the events. Next and Previous close the page, move Current along the chain and show the
 * new node. Successful starts true and is cleared only by a cancel.
 */
using Utilities;
using BuCoClient.Views.Wizard.Interfaces;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
	public abstract class WizardPresenterBase<T> : PresenterBase<T> where T : IWizardView
	{
		/// <summary>
		/// The page presenter now on screen; every button handler and ClosePage act on it, so
		/// ShowPage must run before any of them.
		/// </summary>
		private IWizardPressenter currentPressenter;
		private bool successful;

		private Flow<IWizardPressenter> current;
		public bool Successful
		{
			get { return successful; }
			set { successful = value; }
		} 

		public Flow<IWizardPressenter> Current
		{
			get { return current; }
			set { current = value; }
		}

		private Flow<IWizardPressenter> first;
		public Flow<IWizardPressenter> First
		{
			get { return first; }
			set { first = value; }
		}
		
		private Flow<IWizardPressenter> last;
		public Flow<IWizardPressenter> Last
		{
			get { return last; }
			set { last = value; }
		}
		
		public WizardPresenterBase(T view) : base(view)
		{
			View.CancelClicked += new WizardAction(View_CancelClicked);
			View.NextClicked += new WizardAction(View_NextClicked); 
			View.PreviousClicked += new WizardAction(View_PreviousClicked);
			View.AltNextClicked += new WizardAction(View_AltNextClicked);
		}

		private void View_PreviousClicked(IWizardView view)
		{
			PreviousPage();
		}

		private void View_NextClicked(IWizardView view)
		{
			NextPage();
		}

		private void View_CancelClicked(IWizardView view)
		{
			// Successful is cleared after the page presenter has handled the cancel, so ShowDialog
			// returns false.
			Cancel();
			Successful = false;
		}

		private void View_AltNextClicked(Views.Wizard.Interfaces.IWizardView view)
		{
			AltNext();
		}

		/// <summary>
		/// Removes the four handlers the constructor added; an override that skips this base call
		/// leaves the view still driving this presenter.
		/// </summary>
		protected virtual void OnClose()
		{
			View.CancelClicked -= View_CancelClicked;
			View.NextClicked -= View_NextClicked;
			View.PreviousClicked -= View_PreviousClicked;
			View.AltNextClicked -= View_AltNextClicked;
		}
		
		protected bool ShowDialog(IView owner, Flow<IWizardPressenter> startpage)
		{
			Successful = true;
			View.WarnOnClose = true;
			First = startpage;
			Current = startpage;
			ShowPage(Current);
			View.ShowDialog(owner);
			ClosePage(current);			
			OnClose();
			return Successful;
		}
		
		private void PreviousPage()
		{
			// The page presenter can veto the move by returning false, which leaves the current
			// page open and unchanged.
			if (!currentPressenter.PreviousPressed())
				return;
			ClosePage(current);
			current = current.Previous;
			ShowCurrent();
		}
		
		private void NextPage()
		{
			if (!currentPressenter.NextPressed())
				return;
			ClosePage(current);
			// A null Next marks the end of the chain; ShowCurrent then hides the view instead of
			// showing a page.
			current = current.Next;
			ShowCurrent();
		}

		private void AltNext()
		{
			currentPressenter.AltNextPressed();
		}

		private void Cancel()
		{
			currentPressenter.CancelPressed();
		}

		private void ShowCurrent()
		{			            
			if (current != null)
			{
				// An int tag sets the step indicator, e.g. Tag 3 makes CurrentStep 3; any other
				// tag leaves it as it was.
				if (current.Tag is int)
					View.CurrentStep = (int)current.Tag;
				ShowPage(current);
			}
			else
			{
				// WarnOnClose is turned off and Successful saved around the hide, so the end of
				// the chain closes without a warning and the result survives whatever the hide
				// sets off.
				var warn = View.WarnOnClose;
				var wasSuccessful = Successful;
				View.WarnOnClose = false;
				View.Visible = false;
				Successful = wasSuccessful;
				View.WarnOnClose = warn;
			}
		}

		private void ShowPage(Flow<IWizardPressenter> page)
		{
			currentPressenter = page.Value;
			if (currentPressenter == null && System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break();
			View.PreviousEnabled = true;
			View.NextEnabled = true;
			// These flags compare First and Last with Current, not with page, so Current must
			// already point at page.
			View.IsFirstPage = (First != null && First == Current);
			View.IsLastPage = (Last != null && Last == Current);

			currentPressenter.Show(View);
		}

		private void ClosePage(Flow<IWizardPressenter> page)
		{			
			currentPressenter.Close();			
		}
	}
}
