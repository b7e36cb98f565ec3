/*
 * Base contract that every view here extends: a visibility flag, plus Dispatch, which hands an
 * action to the view to run.
 */
using System;

namespace BuCoClient.Views.Interfaces
{
    public interface IView
    {
        bool Visible { get; set; }
        void Dispatch(Action act);
    }
}
