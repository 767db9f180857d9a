/*
 * Callback that receives the proposal results and whether a reboot is required.
 */
using System.Collections.Generic;

namespace MineMex.Tuning
{
    public delegate void ProposeChangesDelegate(List<ClientTuningProposalResult> proposalDelta, bool requiresReboot);
}
