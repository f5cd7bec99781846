/*
 * Contract for asynchronously loading the open-source components and their licences.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface ILicensesService
    {
        Task<IList<License>> OpenSourceLicensesAsync();
    }
}
