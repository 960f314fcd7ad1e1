// Stand-in for the host CAD system's .NET API (add-in entry points). Not the host: it only lets the
// add-in's code build and run outside it. See Database.cs for the file formats the stand-in reads.
using System;

namespace Mastercam.App.Types
{
    /// <summary>Return code of the add-in entry points.</summary>
    public enum MCamReturn
    {
        NoErrors,
        ErrorOccurred,
        UserAbort
    }
}

namespace Mastercam.App
{
    using Mastercam.App.Types;

    /// <summary>Base class of an add-in the host loads and calls.</summary>
    public abstract class NetHook3App
    {
        public virtual MCamReturn Init(int param) => MCamReturn.NoErrors;

        public virtual MCamReturn Run(int param) => MCamReturn.NoErrors;
    }
}

namespace Mastercam.App.Exceptions
{
    public class MastercamException : Exception
    {
        public MastercamException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
