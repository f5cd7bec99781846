/*
 * Contract for fetching the list of countries asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface ICountryService
    {
        Task<IEnumerable<Country>> GetCountriesListAsync();
    }
}
