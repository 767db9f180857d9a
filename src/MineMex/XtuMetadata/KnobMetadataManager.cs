/*
 * Builds a lookup of knob metadata keyed by control id, reading an XML document from an embedded
 * resource or a supplied stream and skipping ids listed in an optional exclusion file. Initialize
 * must run before any lookup. It loads the exclusion list first, then reads "knob", "knoblist" and
 * "knobs" elements into the dictionary, and then adds generated XMP entries for 8 DIMMs, 5
 * profiles and each XmpControls value. TryGetKnob builds memory-point timing knobs on demand by
 * copying a matching raw "knob" element and rewriting it; it takes every other id from the
 * dictionary. XML load failures are logged rather than thrown, so whatever was added before the
 * failure stays.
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
    using static BravaRex.Common.ControlIdHelper;

    public class KnobMetadataManager
    {
        /// <summary>
        /// Control id to metadata. Dictionary.Add throws on a repeated id, so each id may appear
        /// once across all XML sections and the generated XMP entries together.
        /// </summary>
        private Dictionary<uint, KnobMetadata> knobDict = new Dictionary<uint, KnobMetadata>();
        /// <summary>
        /// Control ids read from the skin file. It is filled before any parsing so that every add
        /// path can check it; Contains scans the whole list each time.
        /// </summary>
        private List<uint> knobExcludeList = new List<uint>();
        /// <summary>
        /// Kept as the lazy Descendants query over the loaded document, so TryGetKnob can search
        /// raw "knob" elements, including excluded ones and ones without a control_id. It stays
        /// null until Initialize reaches the load, so memory-point lookups require Initialize to
        /// have run first.
        /// </summary>
        private IEnumerable<XElement> knobElements;

        /// <summary>
        /// ToList gives a fresh list, so callers can change it without touching the dictionary. Its
        /// order follows dictionary enumeration and is not sorted by CategoryOrder.
        /// </summary>
        public List<KnobMetadata> GetAllEntries()
        {
            // For the "GetAllEntries" function we yield one entry for each instance of an XMP profile.
            // So for the DIMM0 and Profile0, there will be an entry for voltage, frequency, and all upstream timings.
            return this.knobDict.Values.ToList();
        }

        /// <summary>
        /// Attempts to get a ClientKnob with the given control ID
        /// </summary>
        /// <param name="id">The control ID to obtain a knob for.</param>
        /// <param name="metadata">The ClientKnob result.</param>
        /// <returns>If there is a ClientKnob with the given ID, true, else false.</returns>
        public bool TryGetKnob(uint id, out KnobMetadata metadata)
        {
            // Both false paths below leave the out value at this default.
            metadata = default(KnobMetadata);

            // This branch is tested before the dictionary, so a memory-point timing id is always
            // built from the XML template and never read from knobDict.
            if (ControlIdHelper.IsMemoryPointTimingControl(id))
            {
                // Splits the id into the memory control it names and the SAGV point index.
                ParseMemoryPointTimingControlId(id, out RealTimeMemoryControls memoryControl, out uint sagvPoint);

                // The match is case-insensitive against the enum name. Every "knob" element needs
                // an "id" attribute here, because a missing one yields a null string before
                // ToLower is called.
                XElement knobXml = this.knobElements.Where(x => ((string)x.Attribute("id")).ToLower() == memoryControl.ToString().ToLower()).FirstOrDefault();

                if (knobXml != null)
                {
                    // Deep copy, so the attribute rewrites below never alter the shared element
                    // that later calls search again.
                    knobXml = new XElement(knobXml);

                    // Set unique values for point-specific realtime memory control
                    knobXml.SetAttributeValue("control_id", id.ToString());
                    // The template must carry a categoryPath attribute. For example,
                    // "Memory.Timings" with sagvPoint 2 becomes "Memory.Timings.SagvPoint_2",
                    // giving each SAGV point its own category.
                    knobXml.SetAttributeValue("categoryPath", $"{knobXml.Attribute("categoryPath").Value}.SagvPoint_{sagvPoint.ToString()}");
                    // The result is not cached, so each call for a memory-point id parses the
                    // copied element again.
                    metadata = ParseKnobElement(knobXml);

                    return true;
                }
            }
            else if (this.knobDict.TryGetValue(id, out metadata))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes this instance of knob metadata manager and parses the contents of the embedded knob metadata XML
        /// </summary>
        public void Initialize()
        {
            // The exclusion file sits in a "skin" folder beside the executing assembly. When it is
            // absent, no ids are excluded.
            string skinKnobConfigPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/skin/knobConfig.xml";
            // If the resource is missing this stream is null. The StreamReader constructor then
            // throws, the catch logs it, and only the XMP entries get added.
            Stream knobMetadataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("MineMex.Metadata.KnobMetadata.xml");

            this.Initialize(knobMetadataStream, skinKnobConfigPath);
        }

        /// <summary>
        /// Initializes this instance of knob metadata manager and parses the contents of the given knob metadata XML
        /// </summary>
        /// <param name="knobMetadataStream">The stream containing XML knobs.</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Not disposed multiple times")]
        public void Initialize(
            Stream knobMetadataStream,
            string knobExcludesPath)
        {
            // This method takes ownership of the stream and disposes it when the block ends.
            using (knobMetadataStream)
            {
                // Any failure here (missing resource, malformed XML, a missing required attribute,
                // a repeated id) ends the XML load at that point. Entries already added stay, and
                // XMP generation below still runs.
                try
                {
                    // The exclusion list has to be loaded before any element is parsed, because
                    // all three parse paths consult it.
                    if (File.Exists(knobExcludesPath))
                    {
                        Log.LogInformation("Found customized skin. Loading knob requests");
                        this.LoadKnobExcludeList(knobExcludesPath);
                    }

                    using (var sr = new StreamReader(knobMetadataStream))
                    {
                        XDocument xmlSrc = XDocument.Load(sr);

                        // look for knob entries
                        this.knobElements = xmlSrc.Root.Descendants("knob");
                        // Enumerating the lazy query here walks the document once. Each
                        // memory-point lookup walks it again.
                        foreach (var curKnob in this.knobElements)
                        {
                            // The element is parsed before the exclusion check, so a malformed
                            // excluded knob can still throw.
                            KnobMetadata metadata = ParseKnobElement(curKnob);
                            if (this.knobExcludeList.Contains(metadata.ControlId))
                            {
                                continue;
                            }

                            // Elements without a usable control_id carry uint.MaxValue and are not
                            // stored. They still remain in knobElements as templates for
                            // memory-point lookups.
                            if (metadata.ControlId != uint.MaxValue)
                            {
                                // add the new command to the dictionary
                                this.knobDict.Add(metadata.ControlId, metadata);
                            }
                        }

                        // look for knoblist entries
                        var knobLists = xmlSrc.Root.Descendants("knoblist");
                        // Each knoblist expands into one entry per id in a named id list. Unlike
                        // the knob path, there is no uint.MaxValue check here.
                        foreach (var curKnobList in knobLists)
                        {
                            IEnumerable<KnobMetadata> metadata = ParseKnobListElement(curKnobList);

                            foreach (KnobMetadata curKnob in metadata)
                            {
                                if (this.knobExcludeList.Contains(curKnob.ControlId))
                                {
                                    continue;
                                }

                                // add the new command to the dictionary
                                this.knobDict.Add(curKnob.ControlId, curKnob);
                            }
                        }

                        // look for knobs entries
                        var knobsLists = xmlSrc.Root.Descendants("knobs");
                        // ParseKnobsElement adds to the dictionary itself and applies the
                        // exclusion list inside.
                        foreach (var curKnobs in knobsLists)
                        {
                            this.ParseKnobsElement(curKnobs);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is not rethrown, so Initialize returns normally with whatever
                    // was loaded up to the failure.
                    Log.LogError(e, "Exception thrown while attempting to load knob list and metadata");
                }
            }

            // These XMP profiles are generated here and not read from the XML file
            foreach (KnobMetadata curKnob in InitializeXmpKnobs())
            {
                // XMP ids go through the same exclusion list as XML knobs.
                if (this.knobExcludeList.Contains(curKnob.ControlId))
                {
                    continue;
                }

                // This Add is outside the try, so a repeated id among the XMP entries leaves
                // Initialize as an exception.
                this.knobDict.Add(curKnob.ControlId, curKnob);
            }
        }

        /// <summary>
        /// Description text for each XmpControls value. InitializeXmpKnobs indexes this table with
        /// every enum value, so an enum member without an entry makes the indexer throw
        /// KeyNotFoundException. The texts are also passed through string.Format, so any braces in
        /// them are read as format items.
        /// </summary>
        private static Dictionary<XmpControls, string> xmpTypeDescriptionFormatStrings = new Dictionary<XmpControls, string>
        {
            { XmpControls.Frequency, $"The speed at which the DIMM operates." },
            { XmpControls.Vdd, $"The VDD (Device Supply Voltage) level of the DIMM." },
            { XmpControls.Vpp, $"The VPP (Core Power Voltage) level of the DIMM. This must be greater than or equal to VDD/VDDQ at all times." },
            { XmpControls.Vddq, $"The VDDQ (I/O Voltage) level of the DIMM." },
            { XmpControls.Vddsa, $"This voltage is recommended to the processor to set its Memory Controller voltage" },
            { XmpControls.CL, $"CAS Latency. For editable profiles, control is read-only until Frequency is set. The minimum time between sending the DIMM an address and receiving data back to the memory controller." },
            { XmpControls.Trcd, $"RAS to CAS Delay. For editable profiles, control is read-only until Frequency is set. The minimum delay between opening a new row and accessing a column in that row." },
            { XmpControls.Trp, $"Row Precharge Delay. For editable profiles, control is read-only until Frequency is set. The delay between issuing a precharge command to one row, and opening the next row." },
            { XmpControls.Tras, $"Active to Precharge Delay. For editable profiles, control is read-only until Frequency is set. When a row is activated it cannot be sent to precharge until this amount of time has passed." },
            { XmpControls.Trc, $"Active to Active/Refresh Delay. For editable profiles, control is read-only until Frequency is set. This must always be greater than or equal to tRAS + tRP." },
            { XmpControls.Trfc, $"Refresh Recovery Delay, Normal. For editable profiles, control is read-only until Frequency is set. After a refresh, this delay is required before sending any commands.\n\nThe value displayed here may change after reboot or after changing frequency, as the way it is stored in hardware does not always allow accuracy to within one clock cycle." },
            { XmpControls.Trfc2, $"Refresh Recovery Delay, Fine Granularity. For editable profiles, control is read-only until Frequency is set. After a refresh, this delay is required before sending any commands.\n\nThe value displayed here may change after reboot or after changing frequency, as the way it is stored in hardware does not always allow accuracy to within one clock cycle." },
            { XmpControls.Trfc4, $"Refresh Recovery Delay, 4x mode. For editable profiles, control is read-only until Frequency is set. After a refresh, this delay is required before sending any commands.\n\nThe value displayed here may change after reboot or after changing frequency, as the way it is stored in hardware does not always allow accuracy to within one clock cycle." },
            { XmpControls.TrfcSame, $"Refresh Recovery Delay, Same Bank. For editable profiles, control is read-only until Frequency is set. After a refresh, this delay is required before sending any commands.\n\nThe value displayed here may change after reboot or after changing frequency, as the way it is stored in hardware does not always allow accuracy to within one clock cycle." },
            { XmpControls.Tfaw, $"Four-Active Window, a window in which only four activate commands can be issued. For editable profiles, control is read-only until Frequency is set. If a fifth command arrives, it will be delayed until it can fit in to a window." },
            { XmpControls.Twr, $"Write Recovery Delay. For editable profiles, control is read-only until Frequency is set. The delay between issuing a write command and a precharge command." },
            { XmpControls.TCmd, $"The delay between selecting a DIMM and issuing a command. Not all modes are supported on all platforms." },
            { XmpControls.Trtp, $"Read to Precharge. For editable profiles, control is read-only until Frequency is set. The delay between issuing a read command and a precharge command." },
            { XmpControls.Trrd, $"Active to Active Delay, Different Bank." },
            { XmpControls.TrrdL, $"Active to Active Delay, Same Bank" },
            { XmpControls.TrdrdL, $"Read to Read Delay, Same Bank. For editable profiles, control is read-only until Frequency is set." },
            { XmpControls.TwrwrL, $"Write to Write Delay, Same Bank. For editable profiles, control is read-only until Frequency is set." },
            { XmpControls.TwrwrScL, $"Write to Write Delay, Same Bank, second write is not RMW. For editable profiles, control is read-only until Frequency is set." },
            { XmpControls.TwrrdL, $"Write to Read Delay, Same Bank. For editable profiles, control is read-only until Frequency is set." },
            { XmpControls.TwrrdS, $"Write to Read Delay, Different Bank. For editable profiles, control is read-only until Frequency is set." },
        };

        /// <summary>
        /// Lazy iterator yielding 8 × 5 × (number of XmpControls values) entries; for example, 25
        /// values give 1000 entries. Nothing is produced until Initialize enumerates it.
        /// </summary>
        private IEnumerable<KnobMetadata> InitializeXmpKnobs()
        {
            // The DIMM index should be assigned to a maximum of 8 DIMMs
            for (uint dimmIndex = 0; dimmIndex < 8; ++dimmIndex)
            {
                // The profile index should be assigned to a maximum of 5 profiles
                for (uint profileIndex = 0; profileIndex < 5; ++profileIndex)
                {
                    foreach (object xmpTypeObject in Enum.GetValues(typeof(XmpControls)))
                    {
                        XmpControls xmpType = (XmpControls)xmpTypeObject;
                        // The id is derived from the type, DIMM and profile. It is reused as
                        // CategoryOrder so that XMP entries order by control id.
                        uint controlId = GetXmpControlId(xmpType, dimmIndex, profileIndex);

                        KnobMetadata result = default(KnobMetadata);
                        result.Category = "Memory.XMP";
                        result.CategoryOrder = (int)controlId;
                        result.ControlId = controlId;
                        result.ControlType = "Range";
                        // DIMM and profile are passed as {0} and {1}, but none of the table texts
                        // use them, so every DIMM and profile gets the same description.
                        result.Description = string.Format(xmpTypeDescriptionFormatStrings[xmpType], dimmIndex, profileIndex);
                        result.Enumeration = "";
                        // Voltages show two decimals; every other type shows whole numbers.
                        result.FormatString = xmpType.IsVoltage() ? "0.00" : "0";
                        // For example, Vdd on DIMM 1, profile 3 gives "Vdd:Dimm1Profile3".
                        result.Id = string.Format("{0}:Dimm{1}Profile{2}", xmpType, dimmIndex, profileIndex);
                        result.Name = xmpType.ToString();
                        result.Ratio = "";
                        // Stored as the string "True", matching the string form that XML-read
                        // knobs carry.
                        result.ShowDisabled = true.ToString();
                        result.Units = this.GetXmpControlUnits(xmpType);

                        yield return result;
                    }
                }
            }
        }

        /// <summary>
        /// Voltage is tested first, so voltage types never reach the switch. TCmd gives "n",
        /// Frequency gives "MT/s", and everything else gives "Cycles".
        /// </summary>
        private string GetXmpControlUnits(XmpControls xmpType)
        {
            if (xmpType.IsVoltage())
            {
                return "V";
            }
            else switch (xmpType)
                {
                    case XmpControls.TCmd:
                        return "n";
                    case XmpControls.Frequency:
                        return "MT/s";
                    default:
                        return "Cycles";
                }
        }

        /// <summary>
        /// Yields one entry per id in the static list named by controlIdList, all sharing the
        /// element's items. A counter starts at initialFormatIndex and rises by one per id; it
        /// fills {0} in idFormat, the name and the description, and is added to
        /// initialCategoryOrder. The attributes idFormat, initialFormatIndex, initialCategoryOrder,
        /// categoryPath, showDisabled and controlIdList are required. A missing one throws during
        /// enumeration, inside Initialize's try.
        /// </summary>
        private IEnumerable<KnobMetadata> ParseKnobListElement(XElement element)
        {
            string idFormat = element.Attribute("idFormat").Value;

            int formatIndex;
            // An unparsable start index is logged and replaced by 0.
            if (!int.TryParse(element.Attribute("initialFormatIndex").Value, out formatIndex))
            {
                formatIndex = 0;
                Log.LogWarning("Could not parse {0} from initialFormatIndex attribute. Using 0.", element.Attribute("initialFormatIndex").Value);
            }

            int initialCategoryOrder;
            if (!int.TryParse(element.Attribute("initialCategoryOrder").Value, out initialCategoryOrder))
            {
                initialCategoryOrder = 0;
                Log.LogWarning("Could not parse {0} from initialCategoryOrder attribute. Using 0.", element.Attribute("initialCategoryOrder").Value);
            }

            string categoryPath = element.Attribute("categoryPath").Value;
            string showDisabled = element.Attribute("showDisabled").Value;

            var items = element.Descendants("item");
            // These values are shared by every generated entry. An absent item becomes an empty
            // string.
            string nameFormat = KnobMetadataManager.GetStringFromNode(items, "NameFormat");
            string controlType = KnobMetadataManager.GetStringFromNode(items, "ControlType");
            string units = KnobMetadataManager.GetStringFromNode(items, "Units");
            string descriptionFormat = KnobMetadataManager.GetStringFromNode(items, "DescriptionFormat");
            string enumeration = KnobMetadataManager.GetStringFromNode(items, "Enumeration");
            string formatString = KnobMetadataManager.GetStringFromNode(items, "FormatString");
            string ratio = KnobMetadataManager.GetStringFromNode(items, "Ratio");

            string controlIdListName = element.Attribute("controlIdList").Value;
            // A null result means no list with that name was found; it is logged and nothing is
            // yielded.
            var controlIdList = ControlIdHelper.GetStaticPropertyByName<IReadOnlyList<uint>>(controlIdListName);
            if (controlIdList != null)
            {
                foreach (uint controlId in controlIdList)
                {
                    // The result is written back, so once the text is pluralized at index 2 it
                    // stays plural for later indices. If the start index is above 2, pluralization
                    // never happens.
                    nameFormat = KnobMetadataManager.PluralizeNameIfNeeded(formatIndex, nameFormat);
                    descriptionFormat = KnobMetadataManager.PluralizeDescriptionIfNeeded(formatIndex, descriptionFormat);

                    var result = default(KnobMetadata);
                    result.Category = categoryPath;
                    // For example, with initialCategoryOrder 100 and initialFormatIndex 1, the
                    // third id gets counter 3 and CategoryOrder 103.
                    result.CategoryOrder = initialCategoryOrder + formatIndex;
                    result.ControlId = controlId;
                    result.ControlType = controlType;
                    result.Description = string.Format(descriptionFormat, formatIndex);
                    result.Enumeration = enumeration;
                    result.FormatString = formatString;
                    result.Id = string.Format(idFormat, formatIndex);
                    result.Name = string.Format(nameFormat, formatIndex);
                    result.Ratio = ratio;
                    result.ShowDisabled = showDisabled;
                    result.Units = units;

                    yield return result;
                    // The increment runs only when the consumer asks for the next item.
                    ++formatIndex;
                }
            }
            else
            {
                Log.LogError(
                    string.Format("Could not find control id list {0} requested by KnobMetadata", controlIdListName));
            }
        }

        /// <summary>
        /// Changes the text only when formatIndex is exactly 2 and it names one of the listed
        /// core-count phrases. Replace acts on every "Core" in the string, so "Active P-Core"
        /// becomes "Active P-Cores".
        /// </summary>
        private static string PluralizeNameIfNeeded(int formatIndex, string nameFormat)
        {
            // Special case for handling core counts
            // Intended to workaround the fact that XtuService can only return something like (Active Core%d) when requesting the monitor name
            // "Active Core0" is not a thing, so we must pluralize the name here
            const int TWO_CORES_ZERO_INDEXED = 2;
            if (formatIndex == TWO_CORES_ZERO_INDEXED)
            {
                bool isKnobForCoreCount =
                    nameFormat.Contains("Active Performance Core")
                    || nameFormat.Contains("Active Efficient Core")
                    || nameFormat.Contains("Active E-Core")
                    || nameFormat.Contains("Active P-Core");

                if (isKnobForCoreCount)
                {
                    nameFormat = nameFormat.Replace("Core", "Cores");
                }
            }

            return nameFormat;
        }

        /// <summary>
        /// Same rule as the name version: only at index 2, with a case-sensitive replace of "core
        /// is" by "cores are". "Core is" is left unchanged.
        /// </summary>
        private static string PluralizeDescriptionIfNeeded(int formatIndex, string descriptionFormat)
        {
            const int TWO_CORES_ZERO_INDEXED = 2;
            if (formatIndex == TWO_CORES_ZERO_INDEXED)
            {
                bool isKnobForCoreCount = descriptionFormat.Contains("core is");

                if (isKnobForCoreCount)
                {
                    descriptionFormat = descriptionFormat.Replace("core is", "cores are");
                }
            }
            return descriptionFormat;
        }

        /// <summary>
        /// Needs an "id" attribute and an item named "Name", because either missing throws at
        /// .Value. Every item must also carry a "name" attribute for the lookups. When their
        /// attributes are absent, Category and ShowDisabled stay null and CategoryOrder stays 0.
        /// </summary>
        private static KnobMetadata ParseKnobElement(XElement curKnob)
        {
            var result = default(KnobMetadata);

            var items = curKnob.Descendants("item");
            result.Name = items.FirstOrDefault(p => p.Attribute("name").Value == "Name").Value;
            result.Id = curKnob.Attribute("id").Value;

            // Set control id to a default. If no attribute is present in the knob element, KnobService
            // will toss out the knob.
            result.ControlId = uint.MaxValue;
            // An unparsable control_id is logged and keeps uint.MaxValue, so Initialize does not
            // store the knob.
            if (curKnob.Attribute("control_id") != null)
            {
                string controlIdString = curKnob.Attribute("control_id").Value;
                uint controlId;
                if (uint.TryParse(controlIdString, out controlId))
                {
                    result.ControlId = controlId;
                }
                else
                {
                    Log.LogError("Error parsing control id: " + controlIdString);
                }
            }

            if (curKnob.Attribute("categoryPath") != null)
            {
                result.Category = curKnob.Attribute("categoryPath").Value;
            }

            if (curKnob.Attribute("showDisabled") != null)
            {
                result.ShowDisabled = curKnob.Attribute("showDisabled").Value;
            }

            // A categoryOrder attribute overrides the item of that name. If neither is present or
            // the value does not parse, CategoryOrder stays 0.
            string categoryOrderString = GetStringFromNode(items, "categoryOrder");
            if (curKnob.Attribute("categoryOrder") != null)
            {
                categoryOrderString = curKnob.Attribute("categoryOrder").Value;
            }

            int categoryOrderInt = 0;
            if (int.TryParse(categoryOrderString, out categoryOrderInt))
            {
                result.CategoryOrder = categoryOrderInt;
            }

            // Absent items give empty strings here, unlike Category and ShowDisabled, which stay
            // null.
            result.Units = GetStringFromNode(items, "Units");
            result.FormatString = GetStringFromNode(items, "FormatString");
            result.Description = GetStringFromNode(items, "Description");
            result.ControlType = GetStringFromNode(items, "ControlType");
            result.Enumeration = GetStringFromNode(items, "Enumeration");
            result.Ratio = GetStringFromNode(items, "Ratio");

            return result;
        }

        /// <summary>
        /// Pairs the comma-separated ids and control_ids by position. For example, ids="A,B" with
        /// control_ids="10,11" stores A under 10 and B under 11, both sharing this element's items.
        /// If either attribute is missing or the counts differ, nothing is added and nothing is
        /// logged. Split does not trim, so the id strings keep any spaces around the commas.
        /// </summary>
        private void ParseKnobsElement(XElement curKnobs)
        {
            if (curKnobs.Attribute("ids") != null && curKnobs.Attribute("control_ids") != null)
            {
                string idsString = curKnobs.Attribute("ids").Value;
                string[] ids = idsString.Split(',');

                string controlIdsString = curKnobs.Attribute("control_ids").Value;
                string[] controlIds = controlIdsString.Split(',');
                if (ids.Length == controlIds.Length)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        KnobMetadata result = default(KnobMetadata);

                        // The same items are queried again on every pass, so all entries get
                        // identical field values apart from Id and ControlId.
                        var items = curKnobs.Descendants("item");
                        result.Name = items.FirstOrDefault(p => p.Attribute("name").Value == "Name").Value;
                        result.Id = ids[i];

                        // Set control id to a default. If no attribute is present in the knob element, KnobService
                        // will toss out the knob.
                        result.ControlId = uint.MaxValue;
                        string controlIdString = controlIds[i];
                        uint controlId;
                        // An unparsable entry is logged and keeps uint.MaxValue, so the check
                        // before the Add skips it.
                        if (uint.TryParse(controlIdString, out controlId))
                        {
                            result.ControlId = controlId;
                        }
                        else
                        {
                            Log.LogError("Error parsing control id: " + controlIds[i]);
                        }

                        // Here exclusion is checked before the remaining fields are read, unlike
                        // the single-knob path, which parses first.
                        if (this.knobExcludeList.Contains(result.ControlId))
                        {
                            continue;
                        }

                        if (curKnobs.Attribute("categoryPath") != null)
                        {
                            result.Category = curKnobs.Attribute("categoryPath").Value;
                        }

                        if (curKnobs.Attribute("showDisabled") != null)
                        {
                            result.ShowDisabled = curKnobs.Attribute("showDisabled").Value;
                        }

                        string categoryOrderString = GetStringFromNode(items, "categoryOrder");
                        if (curKnobs.Attribute("categoryOrder") != null)
                        {
                            categoryOrderString = curKnobs.Attribute("categoryOrder").Value;
                        }

                        int categoryOrderInt = 0;
                        if (int.TryParse(categoryOrderString, out categoryOrderInt))
                        {
                            result.CategoryOrder = categoryOrderInt;
                        }

                        result.Units = GetStringFromNode(items, "Units");
                        result.FormatString = GetStringFromNode(items, "FormatString");
                        result.Description = GetStringFromNode(items, "Description");
                        result.ControlType = GetStringFromNode(items, "ControlType");
                        result.Enumeration = GetStringFromNode(items, "Enumeration");
                        result.Ratio = GetStringFromNode(items, "Ratio");

                        // add the new command to the dictionary
                        if (result.ControlId != uint.MaxValue)
                        {
                            // A control id already in the dictionary throws, ending the XML load
                            // inside Initialize's catch.
                            this.knobDict.Add(result.ControlId, result);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of the first item whose "name" attribute matches exactly and
        /// case-sensitively ("categoryOrder" is lower camel case, the others are capitalized), or
        /// an empty string if none matches. Every item must have a "name" attribute.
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

        /// <summary>
        /// Adds the value of each non-empty "knobId" element as an id. Convert.ToUInt32 throws on
        /// text that is not a number or is out of range, and the catch then ends the read, keeping
        /// the ids added before it.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Not disposed twice")]
        private void LoadKnobExcludeList(string fileName)
        {
            try
            {
                // FileMode.Open needs an existing file; Initialize checks File.Exists before
                // calling.
                using (Stream file = File.Open(fileName, System.IO.FileMode.Open))
                using (var reader = new StreamReader(file))
                {
                    XDocument xmlSrc = XDocument.Load(reader);

                    // look for knob entries
                    var knobIdList = xmlSrc.Root.Descendants("knobId");
                    foreach (var id in knobIdList)
                    {
                        if (!string.IsNullOrEmpty(id.Value))
                        {
                            uint curId = Convert.ToUInt32(id.Value);
                            if (curId >= 0)
                            {
                                this.knobExcludeList.Add(curId);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged only, so Initialize goes on with whatever part of the list was read.
                Log.LogError(e + "Exception thrown while attempting to read knob exclusion list");
            }
        }
    }
}
