/*
 * Connects to the service and returns 1, listing the platform compatibility issues, when
 * initialization fails, so every later step runs only on a service that answered. It then prints
 * the processor facts and each tuning control with its active value. Next it proposes and applies
 * a change to one control. Last, it starts monitoring, waits, prints each monitor reading and
 * stops monitoring before returning 0.
 */
namespace SdkExample
{
    using System;
    using System.Linq;
    using MineMex.Monitoring;
    using MineMex.Profile;
    using MineMex.ServiceInfo;

    /// <summary>
    /// A short client of the SDK against the running service: processor facts, the tuning
    /// controls, one change proposed and applied, and the monitor values.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example.
        /// </summary>
        /// <returns>0 on success, 1 when the service does not answer.</returns>
        public static int Main()
        {
            IServiceInfoLibrary serviceInfo = ServiceInfoLibrary.Instance;
            if (!serviceInfo.Initialize())
            {
                Console.WriteLine("The service does not answer: " + string.Join(", ", serviceInfo.ListPlatformCompatibilityIssues()));
                return 1;
            }

            IProcessorInfo processor = serviceInfo.Processor;
            // The brand string may be null; the null-conditional Trim then prints an empty name
            // instead of throwing.
            Console.WriteLine("Processor: {0} ({1} {2})", processor.GetBrandString()?.Trim(), processor.ProcessorFamily(), processor.ProcessorModel());
            Console.WriteLine("Cores: {0} physical, {1} logical; unlocked {2}, turbo {3}", processor.GetPhysicalCpuCoreCount(), processor.GetLogicalCpuCoreCount(), processor.IsSystemUnlocked(), processor.IsTurboEnabled());

            ProfileHelperMethods profiles = ProfileHelperMethods.Instance;
            Console.WriteLine("Tuning controls:");
            foreach (TuningControlItem control in profiles.GetTuningControls())
            {
                Console.WriteLine("  {0,-10} {1,-40} {2}", control.Id, control.Name, control.ActiveValue.Display);
            }

            // Proposes the next supported value of the first settable control that has a choice.
            TuningControlItem changed = profiles.GetTuningControls().First(c => c.IsSettable && c.PossibleValues.Count > 1);
            // Takes the first possible value that differs from the active one, not the next higher
            // one: with active 40 and possible values 38, 40, 42 it picks 38.
            TuningValue value = changed.PossibleValues.First(v => v.Value != changed.ActiveValue.Value);
            var changes = new XtuTuningChangeList();
            changes.ProposedValues.Add(new TuningItem(changed.Id, value, true, false));
            bool proposed = profiles.ProposeChange(changes, out XtuTuningChangeList resolved, out bool invalid);
            // The resolved list's ProposedValues may be null, so the count falls back to 0.
            Console.WriteLine("Proposed {0} = {1}: {2}, {3} value(s) resolved", changed.Name, value.Display, proposed, resolved.ProposedValues?.Count ?? 0);
            // Arguments are evaluated left to right, so ActiveValue is read only after Apply has
            // run.
            Console.WriteLine("Applied: {0}, {1} is now {2}", profiles.Apply(false, out XtuTuningChangeList active), changed.Name, changed.ActiveValue.Display);

            MonitoringLibrary monitoring = MonitoringLibrary.Instance;
            monitoring.Initialize();
            System.Threading.Thread.Sleep(2000);
            Console.WriteLine("Monitors:");
            foreach (ClientMonitor monitor in monitoring.GetValues())
            {
                // Without a format string, "0.##" is used, so 3.14159 prints as 3.14 and 5 prints
                // as 5.
                Console.WriteLine("  {0,-30} {1} {2}", monitor.Name, monitor.Value.ToString(monitor.FormatString ?? "0.##"), monitor.Units);
            }

            monitoring.Stop();
            return 0;
        }
    }
}
