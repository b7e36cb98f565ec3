/*
 * Contract for an about window that is shown either modeless with Show or modal with ShowDialog,
 * under an owner view.
 */
using System.Windows;

namespace BuCoClient.Views.Interfaces {
    public interface IAboutSplashView : IView {
        void Show(IView owner);
        void ShowDialog(IView owner);
    }
}
