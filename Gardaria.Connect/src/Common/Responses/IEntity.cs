/*
 * Contract for an object that exposes an integer Id and an Update method taking another entity.
 */
namespace Gardaria.Common.Responses
{
    public interface IEntity
    {
        int Id { get; }
        void Update(IEntity newObj);
    }
}
