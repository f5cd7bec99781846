using System.IO;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;
using Newtonsoft.Json;

namespace BrasaBex.Repository.Local
{
    /// <summary>
    /// Data shipped inside the app (the files in Data/): the content shown before the API answers,
    /// the supported countries and the open-source licences.
    /// </summary>
    public static class LocalContentProvider
    {
        public static Task<Content> GetApplicationInitialContentAsync() => ReadAsync<Content>("InitialContent.json");

        public static Task<CountryList> GetCountryListAsync() => ReadAsync<CountryList>("Countries.json");

        public static Task<LicenseList> GetOpenSourceLicensesAsync() => ReadAsync<LicenseList>("Licenses.json");

        private static async Task<T> ReadAsync<T>(string fileName)
        {
            using (var stream = typeof(LocalContentProvider).Assembly.GetManifestResourceStream($"BrasaBex.Data.{fileName}"))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }
    }
}
