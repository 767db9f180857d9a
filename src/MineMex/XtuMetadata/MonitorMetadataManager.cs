/*
 * Loads monitor metadata from an XML document into a list: single "monitor" elements first, then
 * each "monitorlist" expanded into one entry per id in a named id list. Lookups scan the list by
 * MonitorId and succeed only when exactly one entry has that id. Repeated ids are kept but cannot
 * be looked up. Load errors are logged, keeping entries added before the failure.
 */
namespace MineMex.XtuMetadata
{
    using BravaRex.Common;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Plain value holder. MonitorId is uint.MaxValue when a monitor element's monitor_id is
    /// missing or unparsable.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "item is not compared")]
    public struct MonitorMetadata
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Units { get; set; }
        public string FormatString { get; set; }
        public string Description { get; set; }
        public uint MonitorId { get; set; }
    }

    public class MonitorMetadataManager
    {
        private List<MonitorMetadata> monitors = new List<MonitorMetadata>();

        /// <summary>
        /// Returns the internal list itself, not a copy, so changes made by a caller affect later
        /// lookups.
        /// </summary>
        public List<MonitorMetadata> GetAllEntries()
        {
            return this.monitors;
        }

        public bool TryGetMonitor(uint id, out MonitorMetadata metadata)
        {
            metadata = default(MonitorMetadata);

            // The count guards Single, which would throw for zero or several matches. For example,
            // two entries with MonitorId 7 make this return false.
            if (this.monitors.Count(p => p.MonitorId == id) == 1)
            {
                metadata = this.monitors.Single(p => p.MonitorId == id);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Initializes this instance of monitor metadata manager and parses the contents of the embedded monitor metadata XML
        /// </summary>
        public void Initialize()
        {
            // If the resource is missing the stream is null, StreamReader throws, and the catch
            // logs it, leaving the list empty.
            this.Initialize(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("MineMex.Metadata.MonitorMetadata.xml"));
        }

        /// <summary>
        /// Initializes this instance of monitor metadata manager and parses the contents of the given monitor metadata XML
        /// </summary>
        /// <param name="monitorMetadataStream">The stream containing XML monitors.</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Not disposed multiple times")]
        public void Initialize(Stream monitorMetadataStream)
        {
            // Takes ownership of the stream and disposes it when the block ends.
            using (monitorMetadataStream)
            {
                // A failure stops the load at that point; entries already added remain.
                try
                {
                    using (var sr = new StreamReader(monitorMetadataStream))
                    {
                        XDocument xmlSrc = XDocument.Load(sr);

                        // look for monitor entries
                        var monitorElements = xmlSrc.Root.Descendants("monitor");
                        foreach (var curMonitor in monitorElements)
                        {
                            // Unlike knobs, a monitor is added even when its MonitorId stayed
                            // uint.MaxValue.
                            MonitorMetadata metadata = ParseMonitorElement(curMonitor);

                            // add the new command to the list
                            this.monitors.Add(metadata);
                        }

                        // look for monitorlist entries
                        var monitorLists = xmlSrc.Root.Descendants("monitorlist");
                        foreach (var curMonitorList in monitorLists)
                        {
                            var metadata = ParseMonitorListElement(curMonitorList);
                            foreach (var curMonitor in metadata)
                            {
                                // add the new command to the list
                                this.monitors.Add(curMonitor);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e, "Exception thrown while attempting to load monitor list and metadata");
                }
            }
        }

        /// <summary>
        /// Yields one entry per id in the named list. A counter starts at initialFormatIndex and
        /// rises per id, filling {0} in idFormat, the name and the description; with start 0 and
        /// two ids, the entries get counters 0 and 1. The attributes idFormat, monitorIdList,
        /// categoryPath and initialFormatIndex are required, because .Value on a missing one
        /// throws.
        /// </summary>
        private IEnumerable<MonitorMetadata> ParseMonitorListElement(XElement element)
        {
            string idFormat = element.Attribute("idFormat").Value;
            string monitorIdListName = element.Attribute("monitorIdList").Value;
            string categoryPath = element.Attribute("categoryPath").Value;

            int formatIndex;
            if (!int.TryParse(element.Attribute("initialFormatIndex").Value, out formatIndex))
            {
                formatIndex = 0;
                Log.LogWarning("Could not parse initialFormatIndex of " + element.Attribute("initialFormatIndex").Value);
            }

            var items = element.Descendants("item");
            string nameFormat = MonitorMetadataManager.GetStringFromNode(items, "NameFormat");
            string units = MonitorMetadataManager.GetStringFromNode(items, "Units");
            string formatString = MonitorMetadataManager.GetStringFromNode(items, "FormatString");
            string descriptionFormat = MonitorMetadataManager.GetStringFromNode(items, "DescriptionFormat");

            // A null result means the named list was not found; it is logged and nothing is
            // yielded.
            var monitorIds = MonitorIdHelper.GetStaticPropertyByName<IReadOnlyList<uint>>(monitorIdListName);
            if (monitorIds != null)
            {
                foreach (uint monitorId in monitorIds)
                {
                    var result = default(MonitorMetadata);

                    result.Description = string.Format(descriptionFormat, formatIndex);
                    result.FormatString = formatString;
                    result.Id = string.Format(idFormat, formatIndex);
                    result.MonitorId = monitorId;
                    result.Name = string.Format(nameFormat, formatIndex);
                    result.Units = units;

                    yield return result;
                    ++formatIndex;
                }
            }
            else
            {
                Log.LogError("Could not find monitor id list " + monitorIdListName);
            }
        }

        /// <summary>
        /// Needs an "id" attribute and a "Name" item. Units, FormatString and Description stay null
        /// when their items are absent, whereas list entries get empty strings from
        /// GetStringFromNode.
        /// </summary>
        private static MonitorMetadata ParseMonitorElement(XElement curMonitor)
        {
            var result = default(MonitorMetadata);

            var items = curMonitor.Descendants("item");
            result.Name = items.FirstOrDefault(p => p.Attribute("name").Value == "Name").Value;
            result.Id = curMonitor.Attribute("id").Value;

            result.MonitorId = uint.MaxValue;
            if (curMonitor.Attribute("monitor_id") != null)
            {
                string monitorIdString = curMonitor.Attribute("monitor_id").Value;
                uint monitorId;
                if (uint.TryParse(monitorIdString, out monitorId))
                {
                    result.MonitorId = monitorId;
                }
                else
                {
                    Log.LogError("Error converting monitor id to int value: "
                        + monitorIdString);
                }
            }

            var unitsAttribute = items.FirstOrDefault(p => p.Attribute("name").Value == "Units");
            if (unitsAttribute != null)
            {
                result.Units = unitsAttribute.Value;
            }

            var formatStringAttribute = items.FirstOrDefault(p => p.Attribute("name").Value == "FormatString");
            if (formatStringAttribute != null)
            {
                result.FormatString = formatStringAttribute.Value;
            }

            var descriptionAttribute = items.FirstOrDefault(p => p.Attribute("name").Value == "Description");
            if (descriptionAttribute != null)
            {
                result.Description = descriptionAttribute.Value;
            }

            return result;
        }

        /// <summary>
        /// Returns the text of the first item whose "name" attribute matches exactly, or an empty
        /// string. Every item must have a "name" attribute.
        /// </summary>
        private static string GetStringFromNode(IEnumerable<XElement> items, string name)
        {
            XElement xel = items.FirstOrDefault(p => p.Attribute("name").Value == name);
            if (xel != null)
            {
                return xel.Value;
            }

            return string.Empty;
        }
    }
}
