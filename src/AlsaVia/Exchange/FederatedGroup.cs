/*
 * Describes one group with identity strings, a group type, visibility and approval switches, a
 * creation time and contact details; FederatedGroupsResponse carries an array of these.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class FederatedGroup
    {
		public string                               Id;
		public string DisplayName;
		public string Email;
		public string Alias;
        public FederatedDirectoryGroupTypeType GroupType;
		public bool                              IsEnabled;
		public string Description;
		public bool                               IsHidden;
		public bool                               AllowExternal;
		public bool                              RequiresApproval;
		public bool                             IsArchived;
		/// <summary>
		/// Holds DateTime.MinValue until assigned.
		/// </summary>
		public DateTime              CreatedOn;
		public bool                              IsDeleted;
		public string Owner;
		public string Location;
		public string Phone;
		public string Website;
	}
}
