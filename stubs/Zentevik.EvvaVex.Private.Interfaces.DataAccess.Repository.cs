// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository:
// only the members this library calls, declared in the shape its callers use.
using System;
using System.Collections;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository
{
    /// <summary>The kind of medium a repository stores on.</summary>
    public enum RepositoryType
    {
        Unknown = 0,
        Database = 1,
        DicomFile = 2,
        Media = 3,
        MagneticDisk = 4,
        DicomMod = 5,
        Network = 6,
    }

    /// <summary>How fast a repository gives access to its objects.</summary>
    public enum RepositorySpeed
    {
        Unknown = 0,
        Fast = 1,
        Medium = 2,
        Slow = 3,
    }

    /// <summary>The level of an object type in the PIIM hierarchy, from the top down (compared with &lt; and &gt;).</summary>
    public enum ObjectTypeLevel
    {
        None = 0,
        Undefined = 1,
        Unknown = 2,
        RootLevel = 3,
        PatientLevel = 4,
        StudyLevel = 5,
        ExaminationLevel = 6,
        SeriesLevel = 7,
        OtherNonLeaf = 8,
        OtherLeaf = 9,
        Instances = 10,
        Instance = 11,
        Frame = 12,
    }

    /// <summary>Makes repository clients; lists the repositories it knows.</summary>
    public partial interface IRepositoryClientFactory
    {
        /// <summary>The definitions (IRepositoryDefinition) of the known repositories, or null.</summary>
        IList RepositoryDefinitions();
    }

}
