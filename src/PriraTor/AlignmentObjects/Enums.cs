using System;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Every tool the editor offers; the component factory builds each by its member name.
    /// </summary>
    public enum AlignmentComponentTools
    {
        [DescriptionLocalizedML(typeof(Resources), "ToolSensorCamera")] SensorCamera,
        [DescriptionLocalizedML(typeof(Resources), "ToolSensorBox")] SensorBox,
        [DescriptionLocalizedML(typeof(Resources), "ToolSensorCircle")] SensorCircle,
        [DescriptionLocalizedML(typeof(Resources), "ToolSensorFile")] SensorFile,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorAdd")] OperatorAdd,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorSubtract")] OperatorSubtract,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorShift")] OperatorShift,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorMap")] OperatorMap,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorScale")] OperatorScale,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorCrop")] OperatorCrop,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorRotate")] OperatorRotate,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorMirror")] OperatorMirror,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorHighPass")] OperatorHighPass,
        [DescriptionLocalizedML(typeof(Resources), "ToolOperatorLowPass")] OperatorLowPass,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorEdge")] DetectorEdge,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorSeam")] DetectorSeam,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorCorrelation")] DetectorCorrelation,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorCognexPatMax")] DetectorCognexPatMax,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorCognexCaliper")] DetectorCognexCaliper,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorCognexBlob")] DetectorCognexBlob,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorCognexFindLine")] DetectorCognexFindLine,
        [DescriptionLocalizedML(typeof(Resources), "ToolDetectorCognexFindCircle")] DetectorCognexFindCircle,
    }

    public enum AlignmentComponentTypes { Sensor, Operator, Detector }

    /// <summary>
    /// Groups of similar operators: two images combined pixel by pixel, the image moved or cut,
    /// its grey levels mapped, or filtered.
    /// </summary>
    public enum OperatorCategories { Arithmetic, Geometric, Intensity, Filter }

    public enum SensorCategories { None, Image, LDDHeight, ZSensor }

    public enum SensorColors { BlackOnWhiteBackground, WhiteOnBlackBackground }

    public enum AlignmentComponentStatus { None, Pass, Fail }

    public enum AlignmentStatus { None, Pass, SensorFailed, DetectorFailed, OutsideLimits }

    public enum AlignmentExecutionState { NotStarted, Executing, Completed }

    public enum TransformStates { NotValid, Valid, Invalid }

    public enum DetectorResultEnum { Pass, Fail }

    public enum AcquisitionSource { LiveCamera, ImageDatabase }

    public enum ImageDatabaseSaveMode { DoNotSave, SaveOnFailure, Always }

    /// <summary>
    /// Marks the properties that the component editor shows in its variant (secondary) grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VariantPropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a component that feeds images into an alignment object (a sensor).
    /// </summary>
    public interface IInputEntity
    {
    }
}
