/*
 * Defines enums for the Bayer demosaicing choice, the buffer payload kind and node properties:
 * namespace, interface type, increment mode, link type, caching, access mode and display notation.
 * Most have explicit int values, and most end with an Unknown member one above their highest
 * value.
 */
namespace ArenaNET
{
    public enum EBayerAlgorithm
    {
        DirectionalInterpolation,
        AdaptiveHomogeneityDirected,
        /// <summary>
        /// Implicitly 2, after the two named algorithms at 0 and 1.
        /// </summary>
        _UndefinedAlgorithm
    }

    public enum EBufferPayloadType : int
    {
        /// <summary>
        /// Values are not consecutive: ChunkData is 4 and Unknown is 5, both below
        /// ImageExtendedChunk at 0x4001.
        /// </summary>
        Image = 0x00000001,  
	    ImageExtendedChunk = 0x00004001,   
	    ChunkData = 0x00000004,
        Unknown = 0x00000005
    }

    public enum ENameSpace : int
    {
        Custom              = 0,  
        Standard            = 1,  
        Unknown             = 2
    }

    public enum EInterfaceType : int
    {
        intfIValue = 0,
        intfIBase = 1,
        intfIInteger = 2,
        intfIBoolean = 3,
        intfICommand = 4,
        intfIFloat = 5,
        intfIString = 6,
        intfIRegister = 7,
        intfICategory = 8,
        intfIEnumeration = 9,
        intfIEnumEntry = 10,
        intfIPort = 11,
        Unknown = 12
    }

    public enum EIncMode : int
    {
        noIncrement     = 0, 
        fixedIncrement  = 1, 
        listIncrement   = 2,
        Unknown = 3
    }

    public enum ELinkType : int
    {
        ctParentNodes               = 0, 
        ctReadingChildren           = 1, 
        ctWritingChildren           = 2, 
        ctInvalidatingChildren      = 3, 
        ctDependingNodes            = 4, 
        ctTerminalNodes             = 5,
        Unknown = 6,
    }

    public enum ECachingMode : int
    {
        NoCache             = 0, 
        WriteThrough        = 1, 
        WriteAround         = 2,
        Unknown = 3
    }

    public enum EAccessMode : int
    {
        /// <summary>
        /// Numbered 0 through 5, with Unknown last.
        /// </summary>
        NI = 0,
        NA = 1,
        WO = 2,
        RO = 3,
        RW = 4,
        Unknown = 5
    }

    public enum EDisplayNotation : int
    {
        fnAutomatic     = 0, 
        fnFixed         = 1, 
        fnScientific    = 2,
        Unknown = 3
    }
}
