/*
 * Wraps a private DryIoc container holding two mapper registrations; Map resolves the mapper for a
 * source and target type pair and applies it to the argument.
 */
using DryIoc;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services.Mappers;

namespace BrasaBex.Services
{
    public class MapperContainer : IMapperContainer
    {
        private readonly IContainer container = new Container();

        public MapperContainer()
        {
            container.Register<IMapper<string, string>, DeeplinkToInternalRouteMapper>();
            container.Register<IMapper<UserProfile, UserInfo>, UserProfileToUserInfoMapper>();
        }

        public TTo Map<TFrom, TTo>(TFrom obj)
        {
            // With DryIoc's default transient registration, each call creates a new mapper
            // instance.
            var mapper = container.Resolve<IMapper<TFrom, TTo>>();
            return mapper.Map(obj);
        }
    }
}
