/*
 * Wizard page that edits a handed-in Remote. The page supplies its header, Next caption and
 * FloorFormat, and the caller provides the existing floor names.
 */
using System;
using System.Collections.Generic;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface IRemoteMetadataView : IView
    {
        string Header { get; }
        string NextButtonText { get; }

        Remote Remote { get; set; }

        String FloorFormat { get; }

        IEnumerable<String> ExistingFloorNames { get; set; }
    }
}
