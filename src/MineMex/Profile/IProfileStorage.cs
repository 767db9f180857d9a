/*
 * Persistence contract for DatabaseProfile records keyed by Guid. Initialize accepts an override
 * file location and reports success, and two probes report whether a SQLite or an XML profile
 * database is present.
 */
using MineMex.Common.Database;
using System;
using System.Collections.Generic;

namespace MineMex.Profile
{
	public interface IProfileStorage
	{
		DatabaseProfile CreateProfile(DatabaseProfile profile);
		void DeleteProfile(DatabaseProfile profile);
		List<DatabaseProfile> GetProfiles();
		bool Initialize(string overrideFileLocation);
		DatabaseProfile LoadProfile(Guid id);
		void RenameProfile(Guid profileId, string newName);
		void UpdateProfile(DatabaseProfile profile);
		bool IsSqliteProfileDbPresent();
		bool IsXmlProfileDbPresent();
	}
}
