using System;
using EvraRix.Droid.Services;
using EvraRix.Models.Service;

[assembly: Xamarin.Forms.Dependency(typeof(DataUtil))]
namespace EvraRix.Droid.Services
{
    /// <summary>
    /// Converts between UTC and São Paulo time using the IANA zone id. If the conversion fails, the
    /// input is returned unchanged.
    /// </summary>
    public class DataUtil : IDataUtil
    {
        public DateTime ConvertToBrasiliaFromUtc(DateTime date)
        {
            try
            {
                var dest = TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo");
                // A date whose Kind is Local makes this throw, so it comes back unconverted.
                return TimeZoneInfo.ConvertTimeFromUtc(date, dest);
            }
            catch(Exception)
            {
                return date;
            }
        }

        public DateTime ConvertToUtcFromBrasilia(DateTime date)
        {
            try
            {
                // ConvertTimeToUtc rejects Local or Utc kinds for a non-local source zone, so the
                // kind is cleared first.
                var unspecifiedTime = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
                var source = TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo");
                return TimeZoneInfo.ConvertTimeToUtc(unspecifiedTime, source);
            }
            catch
            {
                return date;
            }
        }
    }
}
