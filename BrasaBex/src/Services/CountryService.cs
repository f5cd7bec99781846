/*
 * Loads the country list from the local content provider and returns its supported regions ordered
 * by phone code, as a deferred LINQ sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Repository.Local;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public class CountryService : ICountryService
    {
        public async Task<IEnumerable<Country>> GetCountriesListAsync()
        {
            var countryList = await LocalContentProvider.GetCountryListAsync();
            return countryList.SupportedRegions.OrderBy(c => c.CountryPhoneCode);
        }
    }
}
