using System.Linq;
using System.Windows;
using BuCoClient.Properties;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page for the name and direction of a facade. Without a CurrentFacade, Next creates one
    /// in BuCo; otherwise it renames and turns CurrentFacade. After Next, CurrentFacade is the facade.
    /// </summary>
    public class ConfigureFacadePressenter : WizardPagePresenterBase<IConfigureFacadeView>
    {
        public bool IsCreateFacade { get; set; }
        public BuCo BuCo { get; set; }
        public Facade CurrentFacade { get; set; }

        public ConfigureFacadePressenter(IConfigureFacadeView view)
            : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.IsNewFacade = IsCreateFacade;
            if (CurrentFacade != null)
            {
                View.FacadeName = CurrentFacade.Name;
                View.Direction = CurrentFacade.Direction;
            }
            else
            {
                // "Facade 1", "Facade 2", ...: the first name no facade uses yet.
                int i = 1;
                while (BuCo.Facades.Any(f => f.Name == Resources.strDefaultFacadeName + " " + i))
                    i++;
                View.FacadeName = Resources.strDefaultFacadeName + " " + i;
                View.Direction = GroupDirection.North;
            }
        }

        public override bool NextPressed()
        {
            string name = (View.FacadeName ?? "").Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(Resources.strNameCannotBeEmpty, Resources.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (BuCo.Facades.Any(f => f != CurrentFacade && f.Name == name))
            {
                MessageBox.Show(Resources.strFacadeAlreadyExists, Resources.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (CurrentFacade == null)
            {
                // Facades hang below the building; adding to Groups also lists it in BuCo.Facades.
                var facade = new Facade(BuCo) { Name = name, ID = BuCo.GenerateGroupID(name), Direction = View.Direction };
                facade.Parent = BuCo.BuildingGroup;
                BuCo.Groups.Add(facade);
                CurrentFacade = facade;
            }
            else
            {
                CurrentFacade.Name = name;
                CurrentFacade.Direction = View.Direction;
            }

            return true;
        }
    }
}
