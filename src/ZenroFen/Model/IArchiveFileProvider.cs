/*
 * Exposes four settable lists of archive files, grouped by priority from essential down to low.
 */
using System.Collections.Generic;

namespace ZenroFen.Model
{
    public interface IArchiveFileProvider
    {
        List<ArchiveFile> EssentialFiles { get; set; }
        List<ArchiveFile> HighPriorityFiles { get; set; }
        List<ArchiveFile> MediumPriorityFiles { get; set; }
        List<ArchiveFile> LowPriorityFiles { get; set; }
    }
}
