/*
 * Data carrier published on the progress event: percentage, seconds left, label, item kind and
 * status.
 */
using IXVEVO.Omen.CommonLib;
using IXVEVO.Omen.CommonLib.Enums;
using System;

namespace IXVEVO.Omen.UpdatesModule.Models
{
    public class InstallProgressObject
    {
        public int Progress;
        public int RemainingSeconds;
        public string Description;
        public SWCategory Category;
        public CategoryUpdatesStatus Status;
    }
}
