/*
 * Contract for converting an object from one type to another, with both types chosen on each call.
 */
namespace BrasaBex.Services
{
    public interface IMapperContainer
    {
        TTo Map<TFrom, TTo>(TFrom obj);
    }
}
