/*
 * Pairs the about splash view with the presenter base, adding no behaviour of its own.
 */
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Presenters
{
    public class AboutSplashPresenter : PresenterBase<IAboutSplashView>
    {
        public AboutSplashPresenter(IAboutSplashView view)
            : base(view)
        {
        }
    }
}
