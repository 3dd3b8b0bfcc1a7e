namespace Gardaria.Common.Responses
{
    /// <summary>
    /// Marks a response that carries a list of entities.
    /// </summary>
    public interface IEntityArray
    {
    }
}
