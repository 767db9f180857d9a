/*
 * Keeps SMI setting values in an XML file. The constructor reads Entry elements under an
 * ActiveValues root into activeValues, ReadValues serializes that list, and WriteValues merges a
 * written buffer into it and rewrites the whole file. ControlId is stored in decimal and
 * SettingValue in hexadecimal, so a file value of 1F reads as 31 and is written back as 1f. A
 * missing or unloadable file leaves the list empty, but the path is kept, so the first WriteValues
 * creates the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Xml.Linq;
using BravaRex.Common;
using Unity;

namespace BravaRex.HardwareServices
{
    public class XmlSmiStub : ISmiHardwareService
    {
        private string smiFilePath;
        [InjectionConstructor]
        public XmlSmiStub() : this(null) { }

        private List<SmiSettingEntry> activeValues = new List<SmiSettingEntry>();

        public XmlSmiStub(string smiStubFile)
        {
            smiFilePath = smiStubFile;
            if (string.IsNullOrEmpty(smiStubFile) || !File.Exists(smiStubFile))
            {
                Log.LogWarning("Could not load the specified SMI stub XML file.");
                return;
            }

            XDocument doc = null;
            try
            {
                doc = XDocument.Load(smiStubFile);
            }
            catch (Exception e)
            {
                Log.LogWarning("Failed to load SMI XML stub");
                Log.LogWarning(e);
                return;
            }

            var activeValuesNode = doc.Element("ActiveValues");
            if (activeValuesNode != null)
            {
                foreach (var entryNode in activeValuesNode.Elements("Entry"))
                {
                    try
                    {
                        var cid = Convert.ToUInt32(entryNode.Attribute("ControlId").Value);
                        var val = Convert.ToUInt32(entryNode.Attribute("SettingValue").Value, 16);
                        activeValues.Add(new SmiSettingEntry
                            {
                                ControlId = cid,
                                SettingValue = val
                            });
                    }
                    catch (Exception e)
                    {
                        Log.LogWarning("Could not parse ActiveValues entry");
                        Log.LogWarning(e);
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a new empty list, so changes made to it are not kept.
        /// </summary>
        public List<SmiDriverRecord> HardwareRecords { get { return new List<SmiDriverRecord>(); } }

        public void SetSmiAddress(uint address)
        {

        }

        public void SetSmiPhysicalAddress(uint address)
        {
        }

        public byte[] ReadValues()
        {
            return SmiHardwareSerialization.ToReadValues(activeValues);
        }

        /// <summary>
        /// Returns 0 on every path that completes. A null or empty path skips both parsing and the
        /// in-memory update, so ReadValues keeps returning the values loaded at construction.
        /// </summary>
        public uint WriteValues(byte[] writeBuffer)
        {
            if (string.IsNullOrEmpty(smiFilePath))
            {
                return 0;
            }

            using (var stream = new StreamWriter(smiFilePath, false))
            {
                // Audit settings read from the file are written back to it while the writer holds
                // it open. Where they cannot be read (without the security privilege, or under
                // Mono), the values are written all the same, since the file is already emptied.
                try
                {
                    System.IO.File.SetAccessControl
                    (
                        smiFilePath,
                        new FileSecurity(smiFilePath, AccessControlSections.Audit)
                    );
                }
                catch (Exception e)
                {
                    Log.LogWarning(e);
                }

                stream.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                stream.WriteLine("<ActiveValues>");

                var writeParsed = SmiHardwareSerialization.FromReadValues(writeBuffer);

                // The in-memory list takes what is written, so ReadValues returns it.
                activeValues = writeParsed.Concat(activeValues.Where(v => writeParsed.Count(u => u.ControlId == v.ControlId) == 0)).ToList();
                // Written entries come first, followed by stored entries whose ControlId was not
                // written, in their old order: stored {1:a, 2:b} and written {2:c} give {2:c,
                // 1:a}. Duplicates within the written buffer are all kept.
                foreach (var currentwrite in activeValues)
                {
                    // ControlId is written in decimal and SettingValue in lowercase hexadecimal,
                    // matching how the constructor parses them.
                    stream.WriteLine(string.Format("<Entry ControlId=\"{0}\" SettingValue=\"{1}\" />",
                        currentwrite.ControlId, Convert.ToString(currentwrite.SettingValue, 16)));
                }

                stream.WriteLine("</ActiveValues>");
            }

            return 0;
        }
    }
}
