using System.Collections.Generic;

namespace BrasaBex.Repository.Models
{
    /// <summary>
    /// An open-source component the app ships and its licence.
    /// </summary>
    public class License
    {
        public string Name { get; set; }
        public string LicenseName { get; set; }
        public string Url { get; set; }
    }

    public class LicenseList
    {
        public IList<License> Licenses { get; set; }
    }
}
