/*
 * Pairs a region code with its dialling code, shown as text for pickers, and groups the supported
 * regions in a list.
 */
using System.Collections.Generic;

namespace BrasaBex.Repository.Models
{
    public class Country
    {
        public string RegionCode { get; set; }
        /// <summary>
        /// ToString adds the plus sign.
        /// </summary>
        public int CountryPhoneCode { get; set; }

        /// <summary>
        /// The text a picker shows, e.g. "ES (+34)".
        /// </summary>
        public override string ToString() => $"{RegionCode} (+{CountryPhoneCode})";
    }

    public class CountryList
    {
        public IEnumerable<Country> SupportedRegions { get; set; }
    }
}
