// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Exceptions:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Exceptions
{
    /// <summary>An operation failed; the message says what.</summary>
    [Serializable]
    public partial class FailException : Exception
    {
        public FailException(string message) : base(message) { }
        public FailException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>A number identifying the failure for its handler (0 when not set).</summary>
        public int ErrorCode { get; set; }
    }

    /// <summary>A requested item (object type, attribute, definition, configuration) is not present.</summary>
    [Serializable]
    public partial class NotPresentException : Exception
    {
        public NotPresentException(string message) : base(message) { }
        public NotPresentException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>An object or value violates a constraint of the operation.</summary>
    [Serializable]
    public partial class InConstraintException : Exception
    {
        public InConstraintException(string message) : base(message) { }
        public InConstraintException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>Not enough resources (memory, handles, connections, disk) to carry out the operation.</summary>
    [Serializable]
    public partial class NotEnoughResourcesException : Exception
    {
    }

    /// <summary>A queue was cancelled: no element can be pushed or popped any more.</summary>
    [Serializable]
    public partial class QueueCancelledException : Exception
    {
        public QueueCancelledException(string message) : base(message) { }
    }

    /// <summary>A queue was stopped: it accepts no new elements.</summary>
    [Serializable]
    public partial class QueueStoppedException : Exception
    {
        public QueueStoppedException(string message) : base(message) { }
    }

    /// <summary>A component could not be initialized (e.g. its definitions could not be read).</summary>
    [Serializable]
    public partial class InitializationException : Exception
    {
        public InitializationException(string message) : base(message) { }
        public InitializationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A broker could not create the object of an alias.</summary>
    [Serializable]
    public partial class BrokerObjectCreationException : Exception
    {
        public BrokerObjectCreationException(string message) : base(message) { }
        public BrokerObjectCreationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
