/*
 * Answers the ACPI hardware and monitoring interfaces from an XML file loaded once in the
 * constructor. The sensor, sampling-period and interface-version methods throw
 * NotSupportedException. Each control element feeds three collections keyed by its id: the control
 * description, its discrete values and its current value. Each xmp element becomes a list of
 * display values keyed by profile. The query methods serialize these through
 * AcpiHardwareSerialization and report error code 0, while Write changes only the in-memory value,
 * never the file. A null or empty path leaves every collection empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BravaRex.Common;
using Unity;

namespace BravaRex.HardwareServices
{
    public class XmlAcpiStub : IAcpiHardwareService, IAcpiMonitoringService
    {
        /// <summary>
        /// Zero unless the root element carries a smiCommand attribute.
        /// </summary>
        private uint smiCommandValue;
        [InjectionConstructor]
        public XmlAcpiStub() : this(null) { }

        private List<AcpiControlInfo> controlInfo = new List<AcpiControlInfo>();
        private Dictionary<uint, AcpiDiscreteValue[]> discreteValues = new Dictionary<uint, AcpiDiscreteValue[]>();
        private Dictionary<uint, uint> controlValues = new Dictionary<uint, uint>();
        private Dictionary<uint, XmpDisplayValue[]> xmpData = new Dictionary<uint, XmpDisplayValue[]>();

        /// <summary>
        /// A missing file throws ArgumentException, while a file that fails to load, or whose root
        /// element is not acpiData, leaves stubDocument null.
        /// </summary>
        public XmlAcpiStub(string acpiDataFilePath)
        {
            if (string.IsNullOrEmpty(acpiDataFilePath))
            {
                return;
            }

            if (!File.Exists(acpiDataFilePath))
            {
                Log.LogError("Specified ACPI XML stub file does not exist: {0}", acpiDataFilePath);
                throw new ArgumentException("acpiDataFilePath does not exist");
            }

            Log.LogInformation("Loading XML Acpi Stub {0}", acpiDataFilePath);
            XElement stubDocument = null;
            try
            {
                stubDocument = XDocument.Load(acpiDataFilePath).Element("acpiData"); // Data Document
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Failed loading or reading XML acpi stub.");
                stubDocument = null;
            }
            Contract.Assert(stubDocument != null, "Returned xml document must not be null");

            var smiCommandAttr = stubDocument.Attribute("smiCommand");
            if (smiCommandAttr != null)
            {
                // Parsed as a decimal number outside any try block, so a value Convert.ToUInt32
                // cannot read throws out of the constructor.
                smiCommandValue = Convert.ToUInt32(smiCommandAttr.Value);
            }

            foreach (var controlElement in stubDocument.Elements("control"))
            {
                try
                {
                    // A missing attribute makes Attribute return null, so .Value throws and the
                    // catch below skips the whole control.
                    var id = Convert.ToUInt32(controlElement.Attribute("id").Value);

                    var info = new AcpiControlInfo
                    {
                        Id = id,
                        ValueCount = Convert.ToUInt16(controlElement.Attribute("valueCount").Value),
                        Precision = Convert.ToByte(controlElement.Attribute("precision").Value),
                        Flags = Convert.ToByte(controlElement.Attribute("flags").Value),
                        DefaultValue = Convert.ToUInt32(controlElement.Attribute("default").Value),
                        MinimumDisplayValue = Convert.ToInt32(controlElement.Attribute("minDisplayValue").Value),
                        MaximumDisplayValue = Convert.ToInt32(controlElement.Attribute("maxDisplayValue").Value),
                        MinimumBiosValue = Convert.ToUInt32(controlElement.Attribute("minBiosValue").Value),
                        MaximumBiosValue = Convert.ToUInt32(controlElement.Attribute("maxBiosValue").Value)
                    };

                    // The Select is lazy; ToArray below runs it inside the try, so a bad value
                    // element also drops the control.
                    var subvalues = controlElement.Elements("value").Select(v => new AcpiDiscreteValue
                    {
                        BiosValue = Convert.ToUInt32(v.Attribute("biosVal").Value),
                        DisplayValue = Convert.ToInt32(v.Attribute("displayVal").Value)
                    });

                    // The control is added after the dictionaries, so a duplicate id or a missing
                    // value attribute, which throw there, leave it out of the list.
                    discreteValues.Add(id, subvalues.ToArray());
                    controlValues.Add(id, Convert.ToUInt32(controlElement.Attribute("value").Value));
                    controlInfo.Add(info);
                }
                catch (Exception e)
                {
                    Log.LogWarning("Failed to parse control entry");
                    Log.LogWarning(e);
                }
            }

            foreach (var xmpElement in stubDocument.Elements("xmp"))
            {
                try
                {
                    var id = Convert.ToUInt32(xmpElement.Attribute("profile").Value);

                    var subvalues = xmpElement.Elements("value").Select(v => new XmpDisplayValue
                    {
                        ControlId = Convert.ToUInt16(v.Attribute("id").Value),
                        Reserved = Convert.ToByte(v.Attribute("reserved").Value),
                        Precision = Convert.ToByte(v.Attribute("precision").Value),
                        DisplayValue = Convert.ToUInt32(v.Attribute("displayValue").Value),
                    });

                    // A repeated profile number throws in Add and is logged; the first profile
                    // with that number is kept.
                    xmpData.Add(id, subvalues.ToArray());
                }
                catch (Exception e)
                {
                    Log.LogWarning("Failed to parse xmp profile");
                    Log.LogWarning(e);
                }
            }
        }


        /// <summary>
        /// Lists only controls that parsed fully; ids added later by Write do not appear.
        /// </summary>
        public void GetAvailableControls(out uint errorCode, out byte[] outBuffer)
        {
            errorCode = 0;
            outBuffer = AcpiHardwareSerialization.ToGetAvailableControls(controlInfo);
        }

        public void GetSupportedDiscreteValues(uint implementationType, out uint errorCode, out byte[] outBuffer)
        {
            errorCode = 0;
            // An id with no parsed control throws KeyNotFoundException from the dictionary indexer
            // rather than returning an error code.
            outBuffer = AcpiHardwareSerialization.ToGetSupportedDiscreteValues(discreteValues[implementationType]);
        }


        public void GetXmpData(uint profileId, out uint errorCode, out byte[] outBuffer)
        {
            errorCode = 0;
            // An unknown profile number throws KeyNotFoundException.
            outBuffer = AcpiHardwareSerialization.ToGetXmpData(xmpData[profileId]);
        }


        public void GetSmiPhysicalAddress(out uint errorCode, out uint physicaladdress)
        {
            errorCode = 0;
            physicaladdress = 0; // No real notion of a physical address here
        }


        public uint GetSmiCommandValue()
        {
            return smiCommandValue;
        }


        /// <summary>
        /// Returns the value last passed to Write for this id, or else the value attribute from the
        /// file; an unknown id throws KeyNotFoundException.
        /// </summary>
        public byte[] Read(uint implementationType, out uint errorCode)
        {
            errorCode = 0;
            return AcpiHardwareSerialization.ToReadBiosSetting(new AcpiBiosRead
            {
                ErrorCode = errorCode,
                CurrentValue = controlValues[implementationType]
            });
        }


        public uint Write(uint implementationType, uint value, out uint errorCode)
        {
            errorCode = 0;
            // The indexer setter adds an unknown id instead of failing, so a later Read of that id
            // succeeds.
            controlValues[implementationType] = value;
            return errorCode;
        }

        public byte[] GetTemperatureSensorData()
        {
            throw new NotSupportedException();
        }

        public byte[] GetVoltageSensorData()
        {
            throw new NotSupportedException();
        }

        public byte[] GetFanSensorData()
        {
            throw new NotSupportedException();
        }

        public uint GetSamplingPeriod()
        {
            throw new NotSupportedException();
        }

        public uint GetInterfaceVersion()
        {
            throw new NotSupportedException();
        }
    }
}
