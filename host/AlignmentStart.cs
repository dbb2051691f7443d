// The alignment-object editor as the scanner program opens it: on an alignment object of the
// program's own, with the capture controller connected to the first camera that the camera
// stand-in's ARENA_SIM_CAMERAS lists (none when it is unset).
using System;
using System.IO;
using System.Linq;
using PriraTor.AlignmentObjects;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.Dimensions;
using PriraTor.AlignmentObjects.UIControls;
using PriraTor.EVRARIACommon.Factories;
using ThreeDScanning;

namespace Host
{
    internal static class AlignmentStart
    {
        /// <summary>
        /// A box generator (a band across the camera-sized image) shifted and searched for its edge,
        /// and the camera searched for an edge; a run sets the first transform. The host logs when
        /// the editor closes.
        /// </summary>
        public static void OpenEditor(MainForm host)
        {
            string cameras = Environment.GetEnvironmentVariable("ARENA_SIM_CAMERAS");
            if (!string.IsNullOrEmpty(cameras))
            {
                DataInterface.Instance.Configuration.CameraProperties.IPAddress = cameras.Split(';')[0].Split('@').Last();
            }
            bool connected = DataCaptureController.Instance.Initialize();
            host.LogMsg("Camera " + (connected ? "connected" : "not connected"), EventsMsgType.Info);

            var ao = new AlignmentObject("Alignment 1")
            {
                DestinationTransform = 0,
                ImageDatabasePath = Path.Combine(HelperMethods.GetAccessibleFolder(), "ImageDatabases", "Alignment 1.db"),
            };
            var box = (SensorBox)Add(ao, AlignmentComponentTools.SensorBox);
            box.Size = new Size2d(600, 2048);
            var camera = Add(ao, AlignmentComponentTools.SensorCamera);
            Add(ao, AlignmentComponentTools.DetectorEdge, Add(ao, AlignmentComponentTools.OperatorShift, box));
            Add(ao, AlignmentComponentTools.DetectorEdge, camera);

            DataInterface.alignmentObjectEdited += name => host.LogMsg("Alignment object edited: " + name, EventsMsgType.Info);
            using (var editor = new AlignmentObjectEditor(ao))
            {
                editor.ShowDialog(host);
            }
        }

        private static AlignmentComponent Add(AlignmentObject ao, AlignmentComponentTools tool, params AlignmentComponent[] inputs)
        {
            var component = (AlignmentComponent)Factory.Construct(tool, tool.ToString());
            component.Name = ao.GetNameForComponent(component);
            // The same Guid at every start, as a saved alignment object's components keep theirs:
            // the image database's entries of an earlier start still belong to the sensors.
            component.Guid = new Guid(ao.aOSensors.Count + ao.aOOperators.Count + ao.Detectors.Count + 1, 0, 0, new byte[8]);
            component.InputComponents.AddRange(inputs);
            ao.AddComponent(component);
            return component;
        }
    }
}
