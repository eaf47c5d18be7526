using System;

namespace EvraRix.Models.Service
{
    /// <summary>
    /// Implementations do the conversion between UTC and Brasília time, and callers must pick the
    /// method for the direction they need.
    /// </summary>
    public interface IDataUtil
    {
        /// <summary>
        /// Converts the date time to utc from brasilia.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        DateTime ConvertToBrasiliaFromUtc(DateTime date);

        /// <summary>
        /// Converts the date time to utc from brasilia.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        DateTime ConvertToUtcFromBrasilia(DateTime date);
    }
}
