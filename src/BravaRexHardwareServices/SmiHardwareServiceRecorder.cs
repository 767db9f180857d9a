/*
 * Wraps another SMI hardware service and logs each ReadValues and WriteValues call into an
 * in-memory list exposed through SmiHardwareRecord. Each record holds the call's start time, data,
 * return code and any exception. The address setters and HardwareRecords pass straight through to
 * the wrapped service and are not logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BravaRex.Common;
using System.Diagnostics.CodeAnalysis;


namespace BravaRex.HardwareServices
{
    /// <summary>
    /// SMI hardware service recorder.
    /// </summary>
    public class SmiHardwareServiceRecorder : ISmiHardwareService, ISmiHardwareRecording
    {
        #region Private Data Memebers
        private ISmiHardwareService smiHardwareService;
        /// <summary>
        /// Grows with every read or write call and is never cleared in this class; the property
        /// hands out this same list, not a copy.
        /// </summary>
        private List<SmiMethodCallRecord> smiHardwareRecord = new List<SmiMethodCallRecord>();
        #endregion

        #region Constructor
        public SmiHardwareServiceRecorder(ISmiHardwareService smiHardwareService)
        {
            Contract.Assert(null != smiHardwareService, "smiHardwareService must not be null");

            this.smiHardwareService = smiHardwareService;
        }
        #endregion

        #region Public Properties
        public List<SmiDriverRecord> HardwareRecords
        {
            get
            {
                return smiHardwareService.HardwareRecords;
            }
        }
        public IList<SmiMethodCallRecord> SmiHardwareRecord
        {
            get
            {
                return smiHardwareRecord;
            }
        }
        #endregion

        #region Public Method(s)

        public void SetSmiAddress(UInt32 smiAddress)
        {
            smiHardwareService.SetSmiAddress(smiAddress);
        }

        public void SetSmiPhysicalAddress(uint smiphysicaladdress)
        {
            smiHardwareService.SetSmiPhysicalAddress(smiphysicaladdress);
        }

        public byte[] ReadValues()
        {
            SmiMethodCallRecord smiRecord = new SmiMethodCallRecord();
            smiRecord.MethodCall = SmiMethodCallType.ReadValues;
            // The timestamp is taken before the wrapped call, so it marks when the call started.
            smiRecord.TimeStamp = DateTime.Now;
            smiRecord.DataValue = null;

            try
            {
                smiRecord.DataValue = smiHardwareService.ReadValues();
            }
            catch (Exception e)
            {
                smiRecord.ExceptionThrown = e;
                throw;
            }
            finally
            {
                // Adding in finally logs failed calls too, with ExceptionThrown set and DataValue
                // left null; throw; then rethrows the original exception.
                smiHardwareRecord.Add(smiRecord);
            }

            return smiRecord.DataValue;
        }

        public UInt32 WriteValues(byte[] writeBuffer)
        {
            SmiMethodCallRecord smiRecord = new SmiMethodCallRecord();
            smiRecord.MethodCall = SmiMethodCallType.WriteValues;
            smiRecord.TimeStamp = DateTime.Now;
            smiRecord.DataValue = null;

            // The buffer is copied before the call, so the record keeps the bytes as sent even if
            // the array is changed later. A null buffer is still passed through and is recorded as
            // null.
            if (null != writeBuffer)
            {
                //Copy the data if it exists
                smiRecord.DataValue = new byte[writeBuffer.Length];
                Array.Copy(writeBuffer, smiRecord.DataValue, writeBuffer.Length);
            }

            try
            {
                smiRecord.ReturnCode = smiHardwareService.WriteValues(writeBuffer);
            }
            catch (Exception e)
            {
                smiRecord.ExceptionThrown = e;
                throw;
            }
            finally
            {
                smiHardwareRecord.Add(smiRecord);
            }

            return smiRecord.ReturnCode;
        }
        #endregion
    }
}
