/*
 * Holds the command states reported for one remote, identified by its ID. It raises
 * property-change notifications whenever either value is reassigned.
 */
using Utilities;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;


namespace ZalnoTo.DomainModel
{
	public class RemoteStatus : INotifyPropertyChanged
	{
		#region properties
		private string remoteID;
		public string RemoteID
		{
			get { return remoteID; }
			set
			{
				remoteID = value;
				Changed("RemoteID");
			}
		}

		private IEnumerable<CommandState> commandStates;
		public IEnumerable<CommandState> CommandStates
		{
			get { return commandStates; }
			set
			{
				commandStates = value;
				Changed("CommandStates");
			}
		}
		#endregion

		#region constructors
		public RemoteStatus(string remoteID)
		{
			// Assigns the field directly, so no change event is raised during construction.
			this.remoteID = remoteID;
		}
		#endregion

		#region INotifyPropertyChanged Implementation  

		public event PropertyChangedEventHandler PropertyChanged;

		// This method is called by the Set accessor of each property.  
		private void Changed(string property)
		{
			// The local copy prevents an unsubscribe on another thread from turning the
			// check-then-call into a null invocation.
			var pc = PropertyChanged;
			if (pc != null)
			{
				pc(this, new PropertyChangedEventArgs(property));
			}
		}
		#endregion

	}
}
