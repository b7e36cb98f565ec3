using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
	/// <summary>
	/// Base presenter of one wizard page: the page's view, and the wizard frame it is shown in, which is null until
	/// the first Show. The handlers let every move go ahead unless a page overrides them.
	/// </summary>
	public abstract class WizardPagePresenterBase<T> : PresenterBase<T>, IWizardPressenter where T : IView
	{
		protected IWizardView Wizard { get; private set; }

		public WizardPagePresenterBase(T view) : base(view)
		{
		}

		public virtual void Show(IWizardView wizard)
		{
			Wizard = wizard;
		}

		public virtual bool NextPressed()
		{
			return true;
		}

		public virtual bool PreviousPressed()
		{
			return true;
		}

		public virtual void AltNextPressed()
		{
		}

		public virtual void CancelPressed()
		{
		}

		public virtual void Close()
		{
		}
	}
}
