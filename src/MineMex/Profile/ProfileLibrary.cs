/*
 * Keeps tuning profiles in one process-wide dictionary keyed by name, locked on that dictionary,
 * and exports them as XML. AddProfile stamps the name, id and dates before it stores a profile.
 * ExportProfile looks up the name and, only for "Default" when nothing is stored under it, builds
 * a fresh profile. It then checks the export flag and target directory before serializing.
 * GetDefaultProfile reads the change list, controls and hardware from ProfileHelperMethods on each
 * call.
 */
using MineMex.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MineMex.Profile
{
    /// <summary>
    /// Singleton holding the profiles added in this session; ExportProfile writes one as an .xtu
    /// XML file in the profile schema's namespace.
    /// </summary>
    public sealed class ProfileLibrary : IProfileLibrary
    {
        /// <summary>
        /// The XML namespace of exported profiles.
        /// </summary>
        public const string ProfileSchemaNamespace = "http://intel.com/xtu/xtuProfileSchema";

        /// <summary>
        /// A profile stored under this name takes precedence over the generated one in
        /// ExportProfile.
        /// </summary>
        private const string DefaultProfileName = "Default";

        private static readonly object InstanceLocker = new object();
        private static ProfileLibrary instance;

        private readonly Dictionary<string, XtuTuningProfile> profiles = new Dictionary<string, XtuTuningProfile>();

        private ProfileLibrary()
        {
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static ProfileLibrary Instance
        {
            get
            {
                lock (InstanceLocker)
                {
                    return instance ?? (instance = new ProfileLibrary());
                }
            }
        }

        /// <inheritdoc />
        public void AddProfile(XtuTuningProfile profile, string profileName)
        {
            profile.ProfileName = profileName;
            // An existing id is kept, so adding a profile under a second name keeps its id. The
            // caller's object itself is stored, so the caller's later edits show in the library.
            profile.ProfileId = profile.ProfileId ?? Guid.NewGuid().ToString();
            // Both dates are reset to now on each add, even when the profile already had them.
            profile.CreationDate = profile.ModifiedDate = DateTime.Now;
            lock (this.profiles)
            {
                // Indexer assignment replaces an entry of the same name instead of throwing; a
                // null name throws here.
                this.profiles[profileName] = profile;
            }
        }

        /// <inheritdoc />
        public XtuTuningProfile GetDefaultProfile()
        {
            ProfileHelperMethods helper = ProfileHelperMethods.Instance;
            return new XtuTuningProfile
            {
                ProfileId = Guid.NewGuid().ToString(),
                ProfileName = DefaultProfileName,
                CreationDate = DateTime.Now,
                ModifiedDate = DateTime.Now,
                IsUserVisible = true,
                TuningProfile = helper.GetActiveProfileChangeList(),
                Controls = helper.GetTuningControls(),
                Hardware = helper.GetHardware(),
            };
        }

        /// <inheritdoc />
        public ExportState ExportProfile(string profileName, string filePath)
        {
            XtuTuningProfile profile;
            lock (this.profiles)
            {
                // A null name becomes the empty string because Dictionary throws on a null key; a
                // miss leaves profile null.
                this.profiles.TryGetValue(profileName ?? string.Empty, out profile);
            }

            if (profile == null && profileName == DefaultProfileName)
            {
                profile = this.GetDefaultProfile();
            }

            if (profile == null)
            {
                return ExportState.InvalidProfileId;
            }

            if (profile.PreventExport)
            {
                return ExportState.ExportPrevented;
            }

            // Only the parent directory has to exist. File.Create makes the file or overwrites an
            // existing one.
            if (string.IsNullOrEmpty(filePath) || !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filePath))))
            {
                return ExportState.InvalidFilePath;
            }

            try
            {
                using (var file = File.Create(filePath))
                {
                    // The schema namespace is given as the default namespace, so the profile's
                    // elements are written in it.
                    new XmlSerializer(typeof(XtuTuningProfile), ProfileSchemaNamespace).Serialize(file, profile);
                }
            }
            catch (Exception e)
            {
                Log.LogError("Failed to export profile " + profileName + ": " + e.Message);
                // Any failure while creating or writing the file is logged and reported as
                // InvalidFile instead of thrown.
                return ExportState.InvalidFile;
            }

            return ExportState.ExportSucceeded;
        }

        /// <inheritdoc />
        public bool RemoveProfile(string profileName)
        {
            lock (this.profiles)
            {
                // Remove returns false for an unknown name; a null name throws
                // ArgumentNullException.
                return this.profiles.Remove(profileName);
            }
        }
    }
}
