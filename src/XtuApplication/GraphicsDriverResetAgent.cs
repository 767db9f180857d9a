using System;
using System.Collections.Generic;

using BravaRex.Common;
using BravaRex.HardwareServices;
using System.Linq;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// This class manages the handling of changes on the graphics driver disparity events.
    /// This ensures that the graphics controls are reset to default whenever the driver is
    /// updated.
    /// </summary>
    public class GraphicsDriverResetAgent : IGraphicsDriverResetAgent
    {
        /// <summary>
        /// Graphics controls (control ids) that must reset to defaults upon graphics driver update
        /// </summary>
        private static readonly uint[] GraphicsControlsToReset = 
        {
            58,  // GT Core Voltage Offset
            55, // Performance Limit  
            54, // GT Unsliced Voltage Offset
            56, // GT Ring Voltage Offset
            59, // GT Frequency Limit
            60, // GT Power Budget
            82, // Step Size
            83, // Step Time
            81, // Threshold Power
            101, // Ring Frequency
            98, // Sa Mailbox Command
            100, // Graphics Multiplier
            99 // GT Frequency Limit
        };

        /// <summary>
        /// Signaled whenever all of the graphics controls have been reset
        /// to their default values
        /// </summary>
        public event EventHandler GraphicsControlsReset = delegate { };

        /// <summary>
        /// Tuned domain to access Tuning's API's.
        /// </summary>
        private readonly ITuning performanceTuning;

        /// <summary>
        /// Managed graphics driver service object used to allow hooking
        /// into the graphics driver disparity events
        /// </summary>
        private readonly IGraphicsDriverService graphicsDriverService;

        /// <summary>
        /// Constructor for this class
        /// </summary>
        /// <param name="graphicsDriverService">Subscribe the graphics driver service object</param>
        public GraphicsDriverResetAgent(IGraphicsDriverService graphicsDriverService, ITuning performanceTuning)
        {
            Contract.Assert(graphicsDriverService != null, "graphicsDriverService must not be null");
            Contract.Assert(performanceTuning != null, "performanceTuning must not be null");
            
            // This check only matters where the assertion above does not stop execution;
            // performanceTuning gets no matching check.
            if (graphicsDriverService == null)
            {
                throw new ArgumentNullException("graphicsDriverService");
            }

            this.performanceTuning = performanceTuning;
            this.graphicsDriverService = graphicsDriverService;
            // The agent subscribes for its whole lifetime; no unsubscribe exists, so the service
            // keeps this object alive.
            this.graphicsDriverService.Reset += this.OnGraphicsDriverReset;
        }

        /// <summary>
        /// Whenever some listener wants to know when the graphics driver is reset
        /// because of some disparity (i.e. GFX driver missing or updated), then
        /// this function will be called to signal that.
        /// </summary>
        private void TriggerGraphicsResetEvent()
        {
            // The event is initialised to an empty delegate, so it is not null unless every
            // handler, including that one, is removed.
            if (this.GraphicsControlsReset != null)
            {
                this.GraphicsControlsReset(this, new EventArgs {});
            }
        }

        /// <summary>
        /// Event handler for a graphics driver disparity event. This function will reset the graphics OC controls
        /// to their defaults and will trigger an event back to the XTU framework so it can repopulate the OC controls.
        /// </summary>
        private void OnGraphicsDriverReset(object sender, EventArgs args)
        {
            Log.LogImportant("Graphics driver reset signaled - resetting graphics OC controls");
            
            try
            {
                IList<TuningProposalResult> tpResults;

                //Goal is to revert all graphics tuning controls to their defaults
                //using the ITuning api's.
                //First step will be to discard all pending changes to ensure proposal will be successful.

                performanceTuning.DiscardChanges(out tpResults);

                //Next step is to obtain all the graphics tuning controls we wish to reset and
                //propose them back to default.
                List<TuningProposal> proposals = performanceTuning.AvailableControls.Where(
                            c => GraphicsControlsToReset.Any(id => c.ControlId == id) &&
                            c.Settable == true && c.RebootRequired == false)
                        .Select(sc => new TuningProposal
                        {
                            ControlId = sc.ControlId,
                            ProposedValue = sc.Default
                        })
                        .ToList();

                Log.LogImportant("Resetting graphics OC controls");
                bool isSystemRebootRequired = false;

                //Proposal of changes to default values 
                if (performanceTuning.ProposeChange(proposals, out tpResults, out isSystemRebootRequired) && !isSystemRebootRequired)
                {
                    //Activation of proposals with a timer 
                    if (performanceTuning.ActivateChanges(false, XtuHardwareConstants.XtuTuningDelay) == false)
                    {
                        Log.LogError("Activation of graphics OC control reset proposal failed.");
                        // A failed activation leaves the proposal pending, so it is discarded to
                        // avoid it being applied later with other changes.
                        performanceTuning.DiscardChanges(out tpResults);
                    }
                }
                else
                {
                    Log.LogError("Proposal to reset graphics OC controls failed or requires a reboot");
                }

                // Signal an event for anybody that cares that the graphcs driver controls are reset
                this.TriggerGraphicsResetEvent();
            }
            catch(Exception ex)
            {
                Log.LogError("Exception caught while attempting to reset the graphics OC controls");
                Log.LogError(ex.ToString());
            }
        }
    }
}
