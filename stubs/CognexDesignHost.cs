// Stand-in for the out-of-process Cognex tool designer and its client (a host program built on the
// licensed machine-vision library's editing controls, which can't be had here). No designer runs
// here: every edit request answers that the designer is not available and gives no edited tool.
// The project reaches it only after the licence check, which always refuses here.
using System.Windows.Forms;
using Cognex.VisionPro.Blob;
using Cognex.VisionPro.Caliper;
using Cognex.VisionPro.PMAlign;

namespace PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Ipc
{
    public static class CognexDesignIpcClient
    {
        private const string NotAvailable = "The Cognex tool designer is not available.";

        public static bool TryEditPM(CogPMAlignTool tool, Form owner, out CogPMAlignTool edited, out string error) => Refuse(out edited, out error);

        public static bool TryEditCaliper(CogCaliperTool tool, Form owner, out CogCaliperTool edited, out string error) => Refuse(out edited, out error);

        public static bool TryEditBlob(CogBlobTool tool, Form owner, out CogBlobTool edited, out string error) => Refuse(out edited, out error);

        public static bool TryEditFindLine(CogFindLineTool tool, Form owner, out CogFindLineTool edited, out string error) => Refuse(out edited, out error);

        public static bool TryEditFindCircle(CogFindCircleTool tool, Form owner, out CogFindCircleTool edited, out string error) => Refuse(out edited, out error);

        private static bool Refuse<T>(out T edited, out string error) where T : class
        {
            edited = null;
            error = NotAvailable;
            return false;
        }
    }
}
