/*
 * Contract for AI-driven tuning. It covers initialization and a support check, model import from a
 * directory, and a characterization run that can be started, polled for progress and canceled,
 * with start and cancel returning int codes. Two events deliver stage updates and completion,
 * results are read as tuning proposals, and RestorePreAiAssistProfile restores the profile from
 * before the assist.
 */
using BravaRex.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace MineMex.Tuning
{
    public interface IAiOptimizerLibrary
    {
        event Action<AiAssistStage> OnAICharacterizationUpdate;

        event Action<bool> OnAiCharacterizeDone;

        CharacterizationData AiOptimizerData { get; }

        bool Initialize();
        [Obsolete("InitializeCheck will be removed in future releases. Please use Initialize instead.")]
        bool InitializeCheck();
        bool IsIntelAIOptimizerSupported();
        ModelImportStatus ModelImport(DirectoryInfo filepath, string modelFilename);
        int StartSystemCharacterization(DirectoryInfo filepath);
        int CancelSystemCharacterization();
        int GetCharacterizationProgress();
        List<XtuTuningProposal> GetOptimizerValues();
        bool RestorePreAiAssistProfile();
    }
}
