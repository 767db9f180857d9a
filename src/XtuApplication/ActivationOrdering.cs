/*
 * Reorders a batch of proposed tuning-control changes into the sequence they are written to the
 * driver. OrderActivation starts a LINQ ordering whose first key keeps the input order. It then
 * calls SortId once per listed control id, and each call adds a tie-breaking key that moves that
 * id earlier or later depending on whether its proposed value is above or below its active value.
 * The result is split into performance and other controls, and the id 1 control is placed within
 * its group. The pieces are then joined around three fixed-id entries, in one of two orders chosen
 * by whether more performance controls rise than fall.
 */
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;

namespace BravaRex.XtuApplication
{
    public class ActivationOrdering : IActivationOrdering
    {
        /// <summary>
        /// ActivationOrdering Method that processes the list in a way that fits for
        ///     the driver requirements for order of tuning changes
        /// </summary>
        /// <param name="changeList">
        /// Enumerable list for preparing for writing to the driver in the proper order
        /// </param>
        /// <returns></returns>
        public IEnumerable<ProposableTuningControl> OrderActivation(IEnumerable<ProposableTuningControl> changeList)
        {
            // These two counts alone choose between the two final orders; a tie, including zero
            // against zero, takes the performance-first branch.
            var numIncreaseCorePerf = changeList.Where(v =>
                ControlIdHelper.IsPerformanceControl(v.ControlId) &&
                v.Proposed > v.Active).Count();
            var numDecreaseCorePerf = changeList.Where(v =>
                ControlIdHelper.IsPerformanceControl(v.ControlId) &&
                v.Proposed < v.Active).Count();

            // Sort in a specific order to resolve voltage offset and performance issues
            var sort = changeList.OrderBy(
                v => (v.ControlId >= 0u) ? 0 : 1);

            // Each ThenBy added by SortId only breaks ties left by earlier keys, so the id sorted
            // here outranks every later call. With order 0, a rising id goes after the rest and a
            // falling one before them.
            sort = SortId(sort, 86u, 0);
            sort = SortId(sort, 87u, 0);
            sort = SortId(sort, 88u, 0);

            // Each voltage-mode id gets the same order-0 treatment, applied in the helper's
            // sequence.
            foreach (var mode in ControlIdHelper.ProcessorCoreVoltageMode)
            {
                sort = SortId(sort, mode, 0);
            }

            // Order 1 reverses the placement. Example: id 46 going from active 10 to proposed 20
            // gives direction 1, key 0 for 46 and 1 for the rest, so 46 moves ahead of its tied
            // entries.
            sort = SortId(sort, 46u, 1);
            sort = SortId(sort, 89u, 1);
            sort = SortId(sort, 2u, 1);

            foreach (var voltageOverride in ControlIdHelper.ProcessorCoreVoltageOverride)
            {
                // Direction is read from changeList instead of the sort being built; both hold the
                // same entries.
                sort = SortId(sort, voltageOverride,
                CountIncreasingId(changeList, voltageOverride),
                1);
            }

            sort = SortId(sort, 81u, 1);
            sort = SortId(sort, 77u, 1);
            sort = SortId(sort, 99u, 1);

            var performanceControls = sort.Where(
                v => ControlIdHelper.IsPerformanceControl(v.ControlId));

            var otherControls = sort.Where(
                v => !ControlIdHelper.IsPerformanceControl(v.ControlId));

            // Single-entry arrays carrying only a fixed ControlId, with the other properties left
            // at their defaults, inserted at set positions whatever the input.
            var processorPerformanceLimit = new ProposableTuningControl[]
            {
                new ProposableTuningControl
                {
                    ControlId = 0xE0000003,
                }
            };

            var coreStrapCycleTime = new ProposableTuningControl[]
            {
                new ProposableTuningControl
                {
                    ControlId = 0xE0000002,
                }
            };

            var rbFreq = new ProposableTuningControl[]
            {
                new ProposableTuningControl
                {
                    ControlId = 0xE0000004,
                }
            };

            performanceControls = SortHcfPerformanceTuningControls(performanceControls);

            // coreStrapCycleTime leads and rbFreq ends in both branches; only the places of the
            // performance group and the other controls swap.
            if (numIncreaseCorePerf > numDecreaseCorePerf)
            {
                // The constant-key OrderBy is stable, so it keeps the concatenation order and only
                // makes the result an IOrderedEnumerable again.
                sort = coreStrapCycleTime
                       .Concat(otherControls)
                       .Concat(processorPerformanceLimit)
                       .Concat(performanceControls)
                       .Concat(rbFreq)
                       .OrderBy(v => 1);
            }
            else
            {
                sort = coreStrapCycleTime
                     .Concat(performanceControls)
                     .Concat(processorPerformanceLimit)
                     .Concat(otherControls)
                     .Concat(rbFreq)
                     .OrderBy(v => 1);
            }

            // The result is deferred: changeList is enumerated again each time it is, while the
            // counts and direction checks were taken when this method ran.
            return sort;
        }

        /// <summary>
        /// Moves the id 1 control to the end of the performance group when its proposed value is
        /// above its active value, and to the front otherwise, including when the values are equal.
        /// Stable OrderBy leaves the other entries in order, and with no id 1 entry the input is
        /// returned as is. Example: active 30, proposed 35 gives id 1 key 1, so it goes last.
        /// </summary>
        private IEnumerable<ProposableTuningControl> SortHcfPerformanceTuningControls(IEnumerable<ProposableTuningControl> performanceControls)
        {
            var ratio = performanceControls.FirstOrDefault(v => v.ControlId == 1u);
            if (ratio != null)
            {
                if (ratio.Active < ratio.Proposed)
                {
                    performanceControls = performanceControls.OrderBy(v => v.ControlId == 1u
                     ? 1
                     : 0);
                }
                else
                {
                    performanceControls = performanceControls.OrderBy(v => v.ControlId == 1u
                     ? 0
                     : 1);
                }
            }
            return performanceControls;
        }

        /// <summary>
        ///  SortId Method - sort the IEnumerable list 
        /// </summary>
        /// <param name="sortList">
        ///  IEnumerable list to sort on
        /// </param>
        /// <param name="id">
        ///  ControlID to qualify
        /// </param>
        /// <param name="order">
        ///  Order to sort on - Ascending - Descending etc.
        /// </param>
        /// <returns></returns>
        private IOrderedEnumerable<ProposableTuningControl> SortId(
            IOrderedEnumerable<ProposableTuningControl> sortList,
            uint id,
            int order)
        {
            // Reading the direction enumerates the ordering built so far.
            return SortId(sortList, id, CountIncreasingId(sortList, id), order);
        }

        private IOrderedEnumerable<ProposableTuningControl> SortId(
            IOrderedEnumerable<ProposableTuningControl> sortList,
            uint id,
            int increasing,
            int order)
        {
            int first;
            int second;

            // Order 1 gives a rising id key 0, so it sorts earlier; any other order value swaps
            // the two keys.
            if (order == 1)
            {
                first = 0;
                second = 1;
            }
            else
            {
                first = 1;
                second = 0;
            }

            if (increasing > 0)
            {
                return sortList.ThenBy(v => (v.ControlId == id) ? first : second);
            }
            else if (increasing < 0)
            {
                return sortList.ThenBy(v => (v.ControlId == id) ? second : first);
            }

            // An absent or unchanged control adds no key.
            return sortList;
        }

        /// <summary>
        /// CountIncreasingId Method - returns the direction of change for the control Id
        /// </summary>
        /// <param name="changeList">
        ///  IEnumerable list of controls
        /// </param>
        /// <param name="id">
        ///  control id to identify in changeList
        /// </param>
        /// <returns></returns>
        private int CountIncreasingId(IEnumerable<ProposableTuningControl> changeList, uint id)
        {
            // A rise is checked first, so duplicate entries for one id moving in both directions
            // yield 1.
            if (changeList.Any(v => (v.ControlId == id) && (v.Proposed > v.Active)))
            {
                return 1;
            }

            if (changeList.Any(v => (v.ControlId == id) && (v.Proposed < v.Active)))
            {
                return -1;
            }
            return 0;
        }
    }
}
