/*
 * Runs a characterization test of a chosen type for a given duration and exposes the current
 * status and the available tests; testExePath defaults to empty.
 */
using System.Collections.Generic;

namespace MineMex.Tuning
{
    public interface ICharacterizationWorkload
    {
        CharacterizationStatus CurrentStatus { get; }
        List<CharacterizationInfo> AvailableTests { get; }

        bool StartCharacterization(CharacterizationType testType, System.TimeSpan duration, string testExePath = "");

        void CancelCharacterization();
    }
}
