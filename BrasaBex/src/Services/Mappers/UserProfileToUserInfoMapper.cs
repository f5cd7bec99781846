/*
 * Copies a stored user profile's contact, region and Bin fields, in constructor order, into a new
 * UserInfo. A null profile throws NullReferenceException.
 */
using BrasaBex.Models;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services.Mappers
{
    public class UserProfileToUserInfoMapper : IMapper<UserProfile, UserInfo>
    {
        public UserInfo Map(UserProfile user)
        {
            return new UserInfo(user.Salutation, user.FirstName, user.LastName, user.Email, user.PhoneNumber, user.ZipCode, user.Bin, user.RegionCode);
        }
    }
}
