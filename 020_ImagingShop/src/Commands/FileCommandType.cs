using System;

using Pictures;
using CommandInterface;

namespace ImagingShop.Commands
{
    #region Enumerations

    /// <summary>
    /// Type of a file command
    /// </summary>
    public enum FileCommandType
    {
        /// <summary>
        /// Actions a file command can perform; None means no action.
        /// </summary>
        ChangeDirectory,
        CopyMove,
        None
    };
    #endregion
}
