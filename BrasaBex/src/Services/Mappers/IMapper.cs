/*
 * Contract for a single converter from a fixed source type to a fixed target type.
 */
namespace BrasaBex.Services.Mappers
{
    public interface IMapper<TFrom, TTo>
    {
        TTo Map(TFrom obj);
    }
}
