/*
 * Manages the remotes of a configuration for a view, showing either the emulated web remotes or
 * the non-emulated ones depending on IsWeb. Commands are created lazily on first access and call
 * the private Add, Remove and Replace methods. These edit Configuration.BuCo.Remotes, set
 * CurrentRemote and raise a change for Remotes so that bound views reread the filtered list.
 * Adding a non-web remote and replacing one both go through wizard dialogs resolved from the
 * application container.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using Utilities;
using BuCoClient.ViewModels;
using BuCoClient.Presenters.Wizard;
using BuCoClient.Presenters;
using BuCoClient;
using Unity;

namespace BuCoClient.ViewModels
{
  public class RemotesViewModel : ViewModelBase
  {
    private ICommand addCommand;
    private ICommand removeCommand;
    private ICommand replaceCommand;

    public ICommand AddCommand
    {
      get { return addCommand ?? (addCommand = new RelayCommand<object>(p => Add(), p => CanAdd())); }
    }

    public ICommand RemoveCommand
    {
      get { return removeCommand ?? (removeCommand = new RelayCommand<object>(p => Remove(), p => CanRemove())); }
    }

    public ICommand ReplaceCommand
    {
      // Shares CanRemove, so Replace is enabled only while a remote is selected.
      get { return replaceCommand ?? (replaceCommand = new RelayCommand<object>(p => Replace(), p => CanRemove()));}
    }

    public RemotesViewModel(Configuration configuration, bool isWeb)
    {
        Configuration = configuration;
        IsWeb = isWeb;
    }

    public bool IsWeb { get; set; }
    public Configuration Configuration { get; set; }

    private Remote currentRemote;
    public Remote CurrentRemote
    {
        get { return currentRemote; }
        set
        {
            currentRemote = value;
            OnPropertyChanged("CurrentRemote");
        }
    }

    
    /// <summary>
    /// A new filtered collection is built on every read, with Emulated named as the property the
    /// filter depends on; raising "Remotes" makes bindings fetch a fresh one.
    /// </summary>
    public IEnumerable<Remote> Remotes
    {
        get
        {
            if (IsWeb)
            {
                return new BindableQueryCollection<Remote>(Configuration.BuCo.Remotes, r => r.Emulated, new string[] { "Emulated" });
            }
            else
            {
                return new BindableQueryCollection<Remote>(Configuration.BuCo.Remotes, r => !r.Emulated, new string[] { "Emulated" });
            }
        }
    }

    public bool WebRemotesEnabled
    {
        get
        {
            // Web remotes are only enabled while the license reports this service as valid.
            return Configuration.BuCo.License.IsServiceLicenseValid("Web-switches");
        }
    }

    private void Add()
        {
            try
            {
                Remote remote;

                // this should really be implemented in as a presenter on the view if only it could
                // be a ValidationRule...

                if (IsWeb)
                {
                    remote = new Remote(Configuration.BuCo);
                    // The ID candidate for index i is 1024 + i in uppercase hex padded to six
                    // digits; for example, i = 0 gives 0x400, so "000400", and the predicate
                    // rejects candidates an existing remote already uses.
                    remote.ID = Configuration.BuCo.Remotes.GetUniqueID(i => (1024 + i).ToString("X").PadLeft(6, '0'), (r, d) => r.ID == d);
                    remote.Name = Configuration.BuCo.Remotes.GetUniqueID(i => String.Format(BuCoClient.Properties.Resources.strDefaultWebRemoteName, i), (r, d) => r.Name == d);
                    remote.RemoteType = RemoteType.Virtual;
                    // Emulated must be true for the new remote to appear in the web-filtered
                    // Remotes list.
                    remote.Emulated = true;
                }
                else
                {
                    var wiz = App.Container.Resolve<RemoteWizardPresenter>();
                    // The wizard may return null, which leaves the list and the selection
                    // unchanged.
                    remote = wiz.ShowDialog(App.MainPresenter.View);
                }

                if (remote != null)
                {
                    // A remote whose ID is already present is not added again, but it still
                    // becomes the current remote.
                    if (!Configuration.BuCo.Remotes.Any(r => r.ID == remote.ID))
                        Configuration.BuCo.Remotes.Add(remote);
                    CurrentRemote = remote;
                    OnPropertyChanged("Remotes");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the wizard, is shown as a warning instead of
                // propagating.
                MessageBox.Show(ex.Message, BuCoClient.Properties.Resources.strAddRemoteFailedTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private bool CanAdd()
        {
            return true;
        }

        private void Remove()
        {
            // The confirmation defaults to No, and nothing happens without a selection.
            if (CurrentRemote != null && MessageBox.Show(BuCoClient.Properties.Resources.strConfirmRemoveRemote, BuCoClient.Properties.Resources.strConfirmRemoveRemoteTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Configuration.BuCo.Remotes.Remove(CurrentRemote);
                // Selection moves to the first remaining remote in the filtered view, or to null
                // when that view is empty.
                CurrentRemote = Remotes.FirstOrDefault();
                OnPropertyChanged("Remotes");
            }
        }

        private bool CanRemove()
        {
            return ((this.CurrentRemote != null));
        }

        /// <summary>
        /// Replaces the currently selected device with a newly selected one.
        /// </summary>
        private void Replace()
        {
          
            var wiz = App.Container.Resolve<ReplaceWizardPresenter>();
            Remote remote = wiz.ShowDialogReplaceRemote(App.MainPresenter.View, CurrentRemote);
            // The wizard's result becomes the selection exactly as returned.
            CurrentRemote = remote;
            OnPropertyChanged("Remotes");            
        }

        private bool ReplaceAdd()
        {
            return true;
        }
    }
}
