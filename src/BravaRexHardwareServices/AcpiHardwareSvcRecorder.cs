/*
 * Wraps another ACPI hardware service, forwards each call to it unchanged and appends one
 * AcpiMethodCallRecord per call to an in-memory list that AcpiHardwareRecord exposes. Each method
 * first stamps a record with the call type, local time and its input arguments. It then calls the
 * wrapped service and fills in the returned bytes and error code. The record is added in a finally
 * block, so failed calls are kept too, in call order. Exceptions are stored on the record and
 * rethrown, so callers see the same results and failures as from the wrapped service.
 */
using System;
using System.Collections.Generic;
using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// This decorator class records all ACPI hardware service calls that execute. This class stores the call details so that
    /// they can be played back on demand.
    /// </summary>
    public class AcpiHardwareSvcRecorder : IAcpiHardwareService, IAcpiHardwareRecording
    {
        /// <summary>
        /// Recorded ACPI method calls.
        /// </summary>
        private readonly List<AcpiMethodCallRecord> acpiCallRecords = new List<AcpiMethodCallRecord>();
        /// <summary>
        /// The hardware wrapper
        /// </summary>
        private readonly IAcpiHardwareService hardwareService = null;

        /// <summary>
        /// Initialization of ACPI recorder class
        /// </summary>  
        /// <param name="hardwareSvc">underlying ACPI hardware service implementation to record</param>
        public AcpiHardwareSvcRecorder(IAcpiHardwareService hardwareSvc)
        {
            // The assert runs before the field is set; every method below dereferences
            // hardwareService without its own null check.
            Contract.Assert(hardwareSvc != null, "Provided hardware service must not be null");

            hardwareService = hardwareSvc;

            Log.LogImportant("ACPI Hardware Service Recorder Created and Initialized");
        }

        /// <summary>
        /// Gets the recorded ACPI Method Call data
        /// </summary>
        public IList<AcpiMethodCallRecord> AcpiHardwareRecord
        {
            // Returns the live list, not a copy, so a caller sees records added later and can also
            // change or clear it.
            get { return this.acpiCallRecords; }
        }

        public void GetAvailableControls(out uint errorCode, out byte[] outBuffer)
        {
            // The out parameters are assigned before the try so the catch block may legally read
            // them. After a failed inner call they hold whatever the callee assigned before
            // throwing, or else 0 and null.
            errorCode = 0;
            outBuffer = null;
            // The timestamp is taken before forwarding, so it marks when the call started rather
            // than when it finished.
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.GetAvailableControls, TimeStamp = DateTime.Now };

            try
            {
                hardwareService.GetAvailableControls(out errorCode, out outBuffer);
                record.ReturnValue = outBuffer;
                record.ErrorCode = errorCode;
            }
            catch (DriverAccessException e)
            {
                // This handler must come before the general Exception handler, because C# rejects
                // a catch clause that an earlier clause already covers. Only this exception type
                // supplies a driver StatusCode for the record.
                record.StatusCode = e.StatusCode;
                record.ReturnValue = outBuffer;
                record.ErrorCode = errorCode;
                record.ExceptionThrown = e;
                // A bare throw rethrows the same exception with its original stack trace, so the
                // recorder stays transparent to callers.
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                // Runs on success and on both failure paths, so the list always gains exactly one
                // entry per call.
                this.acpiCallRecords.Add(record);
            }
        }

        public void GetSupportedDiscreteValues(uint implementationType, out uint errorCode, out byte[] outBuffer)
        {
            errorCode = 0;
            outBuffer = null;
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.GetSupportedDiscreteValues, TimeStamp = DateTime.Now, ImplementationType = implementationType };

            try
            {
                hardwareService.GetSupportedDiscreteValues(implementationType, out errorCode, out outBuffer);
                record.ReturnValue = outBuffer;
                record.ErrorCode = errorCode;
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;
                record.ReturnValue = outBuffer;
                record.ErrorCode = errorCode;
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                this.acpiCallRecords.Add(record);
            }
        }

        public void GetXmpData(uint profileId, out uint errorCode, out byte[] outBuffer)
        {
            errorCode = 0;
            outBuffer = null;
            // The profile id is stored in the record's ProfileType property.
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.GetXmpData, TimeStamp = DateTime.Now, ProfileType = profileId };
            try
            {
                hardwareService.GetXmpData(profileId, out errorCode, out outBuffer);
                record.ReturnValue = outBuffer;
                record.ErrorCode = errorCode;
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;
                record.ErrorCode = errorCode;
                record.ReturnValue = outBuffer;
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally 
            {
                this.acpiCallRecords.Add(record);
            }
        }      

        public uint GetSmiCommandValue()
        {
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.GetSmiCommandValue, TimeStamp = DateTime.Now };
            uint returnValue;
            try
            {
                returnValue = hardwareService.GetSmiCommandValue();
                // The uint result is stored as the bytes from BitConverter, in machine byte order;
                // on a little-endian machine 0x12345678 becomes 78 56 34 12.
                record.ReturnValue = BitConverter.GetBytes(returnValue);
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;              
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                this.acpiCallRecords.Add(record);
            }
            // returnValue is definitely assigned here because every failure path rethrows before
            // reaching this line.
            return returnValue;
        }

        public void GetSmiPhysicalAddress(out uint errorCode, out uint physicaladdress)
        {
            // Here the out parameters are not assigned before the try, so the catch blocks cannot
            // read them, and a failed call keeps only the status and the exception.
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.GetSmiPhysicalAddress, TimeStamp = DateTime.Now };
            try
            {
                hardwareService.GetSmiPhysicalAddress(out errorCode, out physicaladdress);
                // The physical address, not the error code, becomes the record's return bytes; the
                // error code goes in its own property.
                record.ReturnValue = BitConverter.GetBytes(physicaladdress);
                record.ErrorCode = errorCode;
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                this.acpiCallRecords.Add(record);
            }
        }      

        public byte[] Read(uint implementationType, out uint errorCode)
        {
            errorCode = 0;
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.Read, TimeStamp = DateTime.Now, ImplementationType = implementationType };
            try
            {
                // The inner service's array is stored and later returned as the same object, so a
                // caller that changes it also changes the recorded data.
                record.ReturnValue = hardwareService.Read(implementationType, out errorCode);
                record.ErrorCode = errorCode;
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                this.acpiCallRecords.Add(record);
            }
            // Returning record.ReturnValue rather than a local works because the record was filled
            // before the finally block ran.
            return record.ReturnValue;
        }

        public uint Write(uint implementationType, uint value, out uint errorCode)
        {
            errorCode = 0;
            // The value being written is stored as WriteValue, and the driver's uint result
            // becomes the record's return bytes.
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.Write, TimeStamp = DateTime.Now, ImplementationType = implementationType, WriteValue = value };
            uint returnValue;
            try
            {
                returnValue = hardwareService.Write(implementationType, value, out errorCode);
                record.ReturnValue = BitConverter.GetBytes(returnValue);
                record.ErrorCode = errorCode;
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                this.acpiCallRecords.Add(record);
            }
            return returnValue;
        }

        public uint GetInterfaceVersion()
        {
            // Like GetSmiCommandValue, this call has no error code output, so only the return
            // bytes, status and exception can be recorded.
            AcpiMethodCallRecord record = new AcpiMethodCallRecord() { MethodCall = AcpiMethodCallType.GetInterfaceVersion, TimeStamp = DateTime.Now };
            uint returnValue;
            try
            {
                returnValue = hardwareService.GetInterfaceVersion();
                record.ReturnValue = BitConverter.GetBytes(returnValue);
            }
            catch (DriverAccessException e)
            {
                record.StatusCode = e.StatusCode;               
                record.ExceptionThrown = e;
                throw;
            }
            catch (Exception e)
            {
                record.ExceptionThrown = e;
                throw;
            }
            finally
            {
                this.acpiCallRecords.Add(record);
            }
            return returnValue;
        }        
    }
}
