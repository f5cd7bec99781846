/*
 * Reads the open source license list from the local content provider and returns its Licenses
 * collection as is, with no filtering or sorting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrasaBex.Repository.Local;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public class LicensesService : ILicensesService
    {
        public async Task<IList<License>> OpenSourceLicensesAsync()
        {
            var openSourceLicenseList = await LocalContentProvider.GetOpenSourceLicensesAsync();
            return openSourceLicenseList.Licenses;
        }
    }
}
