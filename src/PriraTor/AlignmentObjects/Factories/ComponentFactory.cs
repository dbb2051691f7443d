/*
 * Creates alignment components (sensors, operators and detectors) from a tool name string, giving
 * each one a caller-supplied name and a freshly generated Guid. The constructor is private, so
 * callers reach the one lazily created instance through GetInstance. Construct parses the string
 * into AlignmentComponentTools and switches on it. For the five Cognex detector values it first
 * checks the installation and then delegates to ConstructCognex. When that check fails, no object
 * is built and null is returned instead of an exception.
 */
using System;
using PriraTor.EVRARIACommon.Factories;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Factories
{
    public class ComponentFactory : BaseFactory<AlignmentComponentTools>
    {
        /// <summary>
        /// Holds the single instance. It stays null until the first GetInstance call.
        /// </summary>
        private static ComponentFactory instance;

        private ComponentFactory()
        {

        }

        /// <summary>
        /// The first call creates the factory, and every later call returns that same object.
        /// </summary>
        public static ComponentFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new ComponentFactory();
            }
            return instance;
        }

        /// <summary>
        /// szType must be an AlignmentComponentTools member name with exact casing, or Enum.Parse
        /// throws ArgumentException. A numeric string such as "999" parses without error and then
        /// reaches the default case. param[0] must be the component name as a string: an empty
        /// param array throws IndexOutOfRangeException, and a non-string value throws
        /// InvalidCastException.
        /// </summary>
        public override object Construct(string szType, params object[] param)
        {
            AlignmentComponentTools tool = (AlignmentComponentTools)Enum.Parse(typeof(AlignmentComponentTools), szType);
            object component = null;

            string name = (string)param[0];
            // A new Guid is made on every call, so two components built with the same name still
            // get distinct identities.
            Guid   guid = Guid.NewGuid();

	        switch (tool)
	        {
                //
                // Sensors
                //
                case AlignmentComponentTools.SensorCamera:
                    component = new Components.Sensors.SensorCamera(name, guid);
                    break;

                case AlignmentComponentTools.SensorBox:
                    component = new Components.Sensors.SensorBox(name, guid);
                    break;

                case AlignmentComponentTools.SensorCircle:
                    component = new Components.Sensors.SensorCircle(name, guid);
                    break;

                case AlignmentComponentTools.SensorFile:
                    component = new Components.Sensors.SensorFile(name, guid);
                    break;

                //
                // Operators
                //
                case AlignmentComponentTools.OperatorAdd:
                    component = new Components.Operators.OperatorAdd(name, guid);
                    break;

                case AlignmentComponentTools.OperatorSubtract:
                    component = new Components.Operators.OperatorSubtract(name, guid);
                    break;

                case AlignmentComponentTools.OperatorShift:
                    component = new Components.Operators.OperatorShift(name, guid);
                    break;

                case AlignmentComponentTools.OperatorMap:
                    component = new Components.Operators.OperatorMap(name, guid);
                    break;

                case AlignmentComponentTools.OperatorScale:
                    component = new Components.Operators.OperatorScale(name, guid);
                    break;

                case AlignmentComponentTools.OperatorCrop:
                    component = new Components.Operators.OperatorCrop(name, guid);
                    break;

                case AlignmentComponentTools.OperatorRotate:
                    component = new Components.Operators.OperatorRotate(name, guid);
                    break;

                case AlignmentComponentTools.OperatorMirror:
                    component = new Components.Operators.OperatorMirror(name, guid);
                    break;

                case AlignmentComponentTools.OperatorHighPass:
                    component = new Components.Operators.OperatorHighpass(name, guid);
                    break;

                case AlignmentComponentTools.OperatorLowPass:
                    component = new Components.Operators.OperatorLowpass(name, guid);
                    break;

                //
                // Detectors
                //
                case AlignmentComponentTools.DetectorEdge:
                    component = new Components.Detectors.DetectorEdge(name, guid);
                    break;

                case AlignmentComponentTools.DetectorSeam:
                    component = new Components.Detectors.DetectorSeam(name, guid);
                    break;

                case AlignmentComponentTools.DetectorCorrelation:
                    component = new Components.Detectors.DetectorCorrelation(name, guid);
                    break;

                // All five Cognex values share one path. If the installation check returns false,
                // component stays null and Construct returns null to the caller.
                case AlignmentComponentTools.DetectorCognexPatMax:
                case AlignmentComponentTools.DetectorCognexCaliper:
                case AlignmentComponentTools.DetectorCognexBlob:
                case AlignmentComponentTools.DetectorCognexFindLine:
                case AlignmentComponentTools.DetectorCognexFindCircle:
                    if (HelperClasses.CognexHelpers.Infrastructure.CognexInstallationChecker.IsCognexInstalled())
                    {
                        component = ConstructCognex(tool, name, guid);
                    }
                    break;

                // Reached for any enum value without a case above, including numeric values that
                // parse but are not defined.
                default:
                    throw new NotSupportedException(string.Format(Resources.ComponentFactoryTypeNotSupported, tool.ToString()));
            }

	        return component;
        }

	    /// <summary>
	    /// Expects one of the five Cognex detector values; any other value falls out of the switch
	    /// and returns null.
	    /// </summary>
	    private object ConstructCognex(AlignmentComponentTools tool, string name, Guid guid)
        {

            switch (tool)
            {
                case AlignmentComponentTools.DetectorCognexPatMax:
                    return new Components.Detectors.DetectorCognexPatMax(name, guid);

                case AlignmentComponentTools.DetectorCognexCaliper:
                    return new Components.Detectors.DetectorCognexCaliper(name, guid);

                case AlignmentComponentTools.DetectorCognexBlob:
                    return new Components.Detectors.DetectorCognexBlob(name, guid);

                case AlignmentComponentTools.DetectorCognexFindLine:
                    return new Components.Detectors.DetectorCognexFindLine(name, guid);

                case AlignmentComponentTools.DetectorCognexFindCircle:
                    return new Components.Detectors.DetectorCognexFindCircle(name, guid);
            }

            return null;
	    }
    }
}
